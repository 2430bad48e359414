/*
 * DocumentosHistorico is a flat record of one document, holding its identity, entity, dates,
 * amounts, payment terms and an annulment flag, and GetNomeDoc builds a display name from three of
 * those fields.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
    public class DocumentosHistorico
    {
        public string ID { get; set; }
        public string Iddoc { get; set; }
        public string Entidade { get; set; }
        public string TipoDoc { get; set; }
        public int NumDoc { get; set; }
        public DateTime DataDoc { get; set; }
        public DateTime DataVenc { get; set; }
        public DateTime DataLiq { get; set; }
        public double ValorTotal { get; set; }
        public double ValorDesconto { get; set; }
        public string ModoPag { get; set; }
        public string CondPag { get; set; }
        public string Serie { get; set; }
        public double TotalIva { get; set; }
        public DateTime DataUltimaActualizacao { get; set; }
        public DateTime DataIntroducao { get; set; }
        public string filial { get; set; }
        public bool Anulado { get; set; }
        public string NomeEnt { get; set; }
        public double ValorPendente { get; set; }
        public string NIF { get; set; }
        public string Modulo { get; set; }
        public string CAE { get; set; }
        public string ReferenciaMB { get; set; }

        /// <summary>
        /// Leaves every property at its default: strings null, DateTime values at
        /// DateTime.MinValue, numbers zero and Anulado false.
        /// </summary>
        public DocumentosHistorico()
        {
                
        }

        /// <summary>
        /// Assigns each argument to the property of the same name, with Id going to ID;
        /// ReferenciaMB has no parameter and stays null, so it has to be set separately afterwards.
        /// </summary>
        public DocumentosHistorico(string Id, string Iddoc, string Entidade, string TipoDoc, int NumDoc,
                      DateTime DataDoc, DateTime DataVenc, DateTime DataLiq, double ValorTotal,
                      double ValorDesconto, string ModoPag, string CondPag,
                      string Serie, double TotalIva, DateTime DataUltimaActualizacao, DateTime DataIntroducao,
                      string filial, bool Anulado, string NomeEnt, double ValorPendente, string NIF, string Modulo, string CAE)
        {
            ID = Id;
            this.Iddoc = Iddoc;
            this.Entidade = Entidade;
            this.TipoDoc = TipoDoc;
            this.NumDoc = NumDoc;
            
            this.DataDoc = DataDoc;
            this.DataVenc = DataVenc;
            this.DataLiq = DataLiq;
            this.ValorTotal = ValorTotal;
            this.ValorDesconto = ValorDesconto;
            this.ModoPag = ModoPag;
            this.CondPag = CondPag;
            this.Serie = Serie;
            this.TotalIva = TotalIva;
            this.DataUltimaActualizacao = DataUltimaActualizacao;
            this.DataIntroducao = DataIntroducao;
            this.filial = filial;
            this.Anulado = Anulado;
            this.NomeEnt = NomeEnt;
            this.ValorPendente = ValorPendente;
            this.NIF = NIF;
            this.Modulo = Modulo;
            this.CAE = CAE;
                
        }

        /// <summary>
        /// Joins TipoDoc, a space, Serie, a slash and NumDoc, so TipoDoc FA, Serie A and NumDoc 12
        /// give "FA A/12"; a null TipoDoc or Serie concatenates as empty text, giving " /12" when
        /// both are null.
        /// </summary>
        public string GetNomeDoc()
        {
            return TipoDoc + " " + Serie + "/" + NumDoc;
        }
    }
}
