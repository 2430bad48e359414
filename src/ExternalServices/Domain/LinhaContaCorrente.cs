/*
 * One line of a client's current-account statement, with a static helper that turns it into the
 * web service's ContaCorrente type.
 */
using System;
using Faturacao.ExternalServices.WebServiceFaturacao;

namespace Faturacao.ExternalServices.Domain
{
   public  class LinhaContaCorrente
    {
        public decimal Credito { get; set; }
        public decimal Debito { get; set; }
        public decimal Saldo { get; set; }
        public string Documento { get; set; }
        public DateTime DataDoc { get; set; }
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }
        public string IdDoc { get; set; }
        /// <summary>
        /// Pendente is a double while the other amounts are decimal.
        /// </summary>
        public double Pendente { get; set; }
        public  LinhaContaCorrente() { }
        /// <summary>
        /// Casts the amounts from decimal to double. The client name and NIF come from the caller
        /// because the line holds neither. Pendente is not carried over.
        /// </summary>
        public static ContaCorrente ToLinhaContaCorrente(LinhaContaCorrente Linha,string Nome, string NIF)
        { 
            return new ContaCorrente()
            {
                Documento = Linha.Documento,
                DataDoc = Linha.DataDoc,
                Credito = (double)Linha.Credito,
                Debito = (double)Linha.Debito,
                IdDoc = Linha.IdDoc,
                NifCliente = NIF,
                Numero = Linha.Numero,
                Saldo = (double)Linha.Saldo,
                Serie = Linha.Serie,
                TipoDoc = Linha.TipoDoc,
                NomeCliente = Nome
                
            };
        }
    }
}
