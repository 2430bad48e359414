/*
 * Flattens a document's identity, date, customer and amounts into one current-account line. The
 * full constructor takes type, series, number, id and display name from IdentDocumento and maps
 * the three amounts onto debit, credit and balance. The parameterless constructor leaves every
 * field at its default, which is how the empty header line of ContaCorrenteEstruturada starts.
 */
using System;
using Faturacao.DBASE.Models.Documentos;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// One current-account line: a document with its debit, credit and balance.
    /// </summary>
    public class ContaCorrente
    {
        public string Documento { get; set; }
        public string IdDoc { get; set; }
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }
        public DateTime DataDoc { get; set; }
        public string CodEntidade { get; set; }
        public string NifCliente { get; set; }
        public string NomeCliente { get; set; }
        public double Debito { get; set; }
        public double Credito { get; set; }
        public double Saldo { get; set; }
        public string Obs { get; set; }
        public DateTime? DataModificacao { get; set; }

        public ContaCorrente()
        {
        }

        /// <summary>
        /// ValRecebido is the debit side (invoices, debit notes), ValAPagar the credit side (credit
        /// notes, receipts) and ValPendente the balance.
        /// </summary>
        public ContaCorrente(IdentDocumento IdentDoc, DateTime? DataDoc, double ValRecebido, double ValAPagar, string CodEntidade,
            string NIFEntidade, string NomeEntidade, double ValPendente, DateTime? ModifiedOnExternal)
        {
            Documento = IdentDoc.GetNomeDoc();
            IdDoc = IdentDoc.IDdoc;
            TipoDoc = IdentDoc.TipoDoc;
            Serie = IdentDoc.Serie;
            Numero = IdentDoc.Numero;
            // A missing document date becomes DateTime.MinValue, so DataDoc always has a value,
            // while DataModificacao keeps the null.
            this.DataDoc = DataDoc.GetValueOrDefault();
            this.CodEntidade = CodEntidade;
            NifCliente = NIFEntidade;
            NomeCliente = NomeEntidade;
            // The amounts are copied as given, and Saldo is not recomputed: ValRecebido 100,
            // ValAPagar 40 and ValPendente 60 give Debito 100, Credito 40 and Saldo 60.
            Debito = ValRecebido;
            Credito = ValAPagar;
            Saldo = ValPendente;
            // Notes start as an empty string rather than null.
            Obs = "";
            DataModificacao = ModifiedOnExternal;
        }
    }
}
