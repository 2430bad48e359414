/*
 * Describes one settlement line that links a receipt, identified by TipoDoc, Serie and NumDoc, to
 * an original document, identified by TipoDocOrig, SerieOrig and NumDocOrig. It carries the
 * receipt, received and pending amounts and the related ids. The full constructor copies each
 * argument, and two helpers format either identity as display text.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
    public class LinhasLiquidacao
    {
        public string IdLinha { get; set; }
        public string IdRecibo { get; set; }
        public string IdHistorico { get; set; }
        public string Entidade { get; set; }
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public int NumDoc { get; set; }
        public DateTime DataRecibo { get; set; }
        public double ValorRecibo { get; set; }
        public double ValorRecebido { get; set; }
        public double ValorPendente { get; set; }
        public string TipoDocOrig { get; set; }
        public string SerieOrig { get; set; }
        public int NumDocOrig { get; set; }
        public string IdDoc { get; set; }
        public DateTime DataActualizacao { get; set; }

        /// <summary>
        /// String fields start empty rather than null and numbers default to 0, so a blank line
        /// formats as " /0".
        /// </summary>
        public LinhasLiquidacao()
        {
            IdLinha = "";
            IdRecibo = "";
            IdHistorico = "";
            Entidade = "";
            TipoDoc = "";
            Serie = "";
            TipoDocOrig = "";
            SerieOrig = "";
            IdDoc = "";
        }

        public LinhasLiquidacao(string IdLinha, string IdRecibo, string IdHistorico, string Entidade, string TipoDoc, string Serie,
            int NumDoc, DateTime DataRecibo, double ValorRecibo, double ValorRecebido, double ValorPendente, 
            string TipoDocOrig, string SerieOrig, int NumDocOrig, string IdDocOrig, DateTime DataActualizacao)
        {
            this.IdLinha = IdLinha;
            this.IdRecibo = IdRecibo;
            this.IdHistorico = IdHistorico;
            this.Entidade = Entidade;
            this.TipoDoc = TipoDoc;
            this.Serie = Serie;
            this.NumDoc = NumDoc;
            this.DataRecibo = DataRecibo;
            this.ValorRecibo = ValorRecibo;
            this.ValorRecebido = ValorRecebido;
            this.ValorPendente = ValorPendente;
            this.TipoDocOrig = TipoDocOrig;
            this.SerieOrig = SerieOrig;
            this.NumDocOrig = NumDocOrig;
            // The parameter IdDocOrig is stored in IdDoc; there is no separate original-id
            // property.
            IdDoc = IdDocOrig;
            this.DataActualizacao = DataActualizacao;
        }

        public string GetNomeDocRecibo()
        {
            // Formats as type, space, series, slash, number: TipoDoc "REC", Serie "A", NumDoc 12
            // gives "REC A/12".
            return (this.TipoDoc + " " + this.Serie + "/" + this.NumDoc);
        }
        public string GetNomeDocOrig()
        {
            // Same format built from the original document's fields, e.g. "FA B/7".
            return (this.TipoDocOrig + " " + this.SerieOrig + "/" + this.NumDocOrig);
        }
    }
}
