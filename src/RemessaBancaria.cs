/*
 * Bank remittance of direct debits for one collection date, with its lines. Each line holds what
 * one debit needs: mandate, collection state and type, debtor NIF, name, IBAN and BIC, reference,
 * amount and mandate authorisation date.
 */
using System;
using System.Collections.Generic;

namespace Faturacao
{
    /// <summary>
    /// Remessa bancária de débitos diretos para uma data de cobrança.
    /// </summary>
    public class RemessaBancaria
    {
        public int Id { get; set; }
        public DateTime DataCobranca { get; set; }
        public int IdFicheiro { get; set; }
        public List<LinhaRemessa> LinhasRem { get; set; }

        public RemessaBancaria()
        {
            // Starts with an empty list, so lines can be added straight away.
            this.LinhasRem = new List<LinhaRemessa>();
        }
    }

    /// <summary>
    /// Linha de uma remessa bancária: uma cobrança sobre um mandato.
    /// </summary>
    public class LinhaRemessa
    {
        public string Mandato { get; set; }
        public string EstadoCobranca { get; set; }
        public string TipoCobranca { get; set; }
        public string NIF { get; set; }
        public string NomeCliente { get; set; }
        public string IBAN { get; set; }
        public string SwiftBIC { get; set; }
        public string Referencia { get; set; }
        public double TotalDocumento { get; set; }
        public DateTime DataAutorizacao { get; set; }

        public LinhaRemessa()
        {
            // Every text field starts empty rather than null. TotalDocumento and DataAutorizacao
            // keep their defaults (0 and DateTime.MinValue) until they are set.
            this.Mandato = "";
            this.EstadoCobranca = "";
            this.TipoCobranca = "";
            this.NIF = "";
            this.NomeCliente = "";
            this.IBAN = "";
            this.SwiftBIC = "";
            this.Referencia = "";
        }
    }
}
