/*
 * Holds one row of a customer's current-account statement. A row has the document's identity, its
 * total and pending amount, and the document, due and settlement dates. It also has customer data
 * and a list of receipt dates. It is a plain data holder. The full constructor assigns every field
 * except IdUtilizador and ReferenciaMB, which stay null until set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Holds Information about the Documents from a Select to SQL, NOT Received from a Document Service,
    /// This For the Purpose of Create a Extract when paying a Document.
    /// </summary>
    public class ExtratoDocumentosContaCorrente
    {
        public String IdDoc { get; set; }
        public String Documento { get; set; }
        public double Total { get; set; }
        public double Pendente { get; set; }
        public DateTime DataDoc { get; set; }
        public DateTime DataVenc { get; set; }
        public DateTime DataLiq { get; set; }
        public String Nif { get; set; }
        public String TipoDoc { get; set; }
        public String Serie { get; set; }
        public int Numero { get; set; }
        public String NomeCliente { get; set; }   
        public String ModoPag { get; set; }
        public String Filial { get; set; }
        public double ValorDesconto { get; set; }
        public bool Anulado { get; set; }
        public List<DateTime> LstDataRec { get; set; }
        public String IdUtilizador { get; set; }
        public String ReferenciaMB { get; set; }
        public String CodEntidade { get; set; }
        public String NIFFaturacao { get; set; }


        #region Constructors
        /// <summary>
        /// Creates an empty LstDataRec so dates can be added without a null check.
        /// </summary>
        public ExtratoDocumentosContaCorrente() 
        {
            LstDataRec = new List<DateTime>();
        }
        /// <summary>
        /// The Id argument becomes IdDoc. LstDataRec is stored by reference, so later changes to
        /// the caller's list show here, and a null argument leaves it null.
        /// </summary>
        public ExtratoDocumentosContaCorrente(String Id, DateTime DataDoc, DateTime DataVenc, DateTime DataLiq,
                                              String Documento, double Total, double Pendente, String Nif, int Numero,
                                              String TipoDoc, String Serie, String NomeCliente, String ModoPag, String Filial,
                                              double ValorDesconto, bool Anulado, List<DateTime> LstDataRec, String CodEntidade,
                                              String NIFFaturacao)
        {
            this.IdDoc = Id;
            this.DataDoc = DataDoc;
            this.DataVenc = DataVenc;
            this.DataLiq = DataLiq;
            this.Documento = Documento;
            this.Total = Total;
            this.Pendente = Pendente;
            this.Nif = Nif;
            this.Numero = Numero;
            this.TipoDoc = TipoDoc;
            this.Serie = Serie;
            this.NomeCliente = NomeCliente;
            this.ModoPag = ModoPag;
            this.Filial = Filial;
            this.ValorDesconto = ValorDesconto;
            this.Anulado = Anulado;
            this.LstDataRec = LstDataRec;
            this.CodEntidade = CodEntidade;
            this.NIFFaturacao = NIFFaturacao;
        }

        #endregion
    }
}
