/*
 * One line of an outstanding document. It repeats the header data (entity, NIF, type, series,
 * number, total) next to the line's own description, total, reference and VAT, plus data on any
 * credit note linked to it.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class LinhaPendentes
    {
        public string Descricao { get; set; }
        public double  TotalLinha{get;set;}
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public string NumDoc { get; set; }
        public double ValorTotal { get; set; }
        public string Entidade { get; set; }
        public string IdDoc { get; set; }
        public string NIF { get; set; }
        /// <summary>
        /// DocumentosPendentesParaMultaService keeps a line only when this reference is a key of
        /// its article dictionary.
        /// </summary>
        public string Referencia { get; set; }
        public bool TemNotaDeCreditoAssociada { get; set; }
        public double TotalLinhaNotaDeCredito { get; set; }
        public bool CabecalhoNotaDeCreditoAtiva { get; set; }
        public string IdDocCabecalhoNC { get; set; }
        public double TaxaIva { get; set; }
        public double ValorIva { get; set; }
        public LinhaPendentes() { }
        /// <summary>
        /// The credit-note fields are not parameters, so they keep their defaults of false, zero
        /// and null. DescricaoLinha is stored in Descricao.
        /// </summary>
        public LinhaPendentes(string Entidade,string NIF,string IdDoc,string TipoDoc,string Serie,string NumDoc,double ValorTotal,string DescricaoLinha,double TotalLinha,string Referencia,double TaxaIva,double ValorIva)
        {
            this.Entidade = Entidade;
            this.IdDoc = IdDoc;
            this.TipoDoc = TipoDoc;
            this.Serie = Serie;
            this.NumDoc = NumDoc;
            this.ValorTotal =ValorTotal;
            this.TotalLinha = TotalLinha;
            this.Descricao = DescricaoLinha;
            this.NIF = NIF;
            this.Referencia = Referencia;
            this.TaxaIva = TaxaIva;
            this.ValorIva = ValorIva;
        }
    }
}
