/*
 * Models the data of a SEPA direct-debit file in three nested levels: the message, its payment
 * blocks (InformacaoPagamento) and each block's debits (Movimentos). The message holds creation
 * date, message id and creditor name. Each block repeats the creditor's name, account and SEPA
 * identifier, and each debit carries the debtor's account, amount and mandate. The constructors
 * only copy their arguments. Lists are kept by reference, and nothing checks IBANs, BICs, sequence
 * types or amounts.
 */
using System;
using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Contents of a SEPA direct-debit file (pain.008): the message and its payment blocks.
    /// </summary>
    public class DadosFicheiroBanco
    {
        public DateTime DataCriacao { get; set; }
        /// <summary>
        /// MsgId identifies the whole message, while PmtInfId identifies each payment block within
        /// it.
        /// </summary>
        public string MsgId { get; set; }
        public string NomeCredor { get; set; }
        public List<InformacaoPagamento> Pagamentos { get; set; }

        public DadosFicheiroBanco()
        {
        }

        /// <summary>
        /// The list is stored by reference, so later changes to it show in this object.
        /// </summary>
        public DadosFicheiroBanco(DateTime DataCriacao, string MsgId, string NomeCredor, List<InformacaoPagamento> Pagamentos)
        {
            this.DataCriacao = DataCriacao;
            this.MsgId = MsgId;
            this.NomeCredor = NomeCredor;
            this.Pagamentos = Pagamentos;
        }

        /// <summary>
        /// One payment block: a sequence type (FRST or RCUR), a collection date and the creditor.
        /// </summary>
        public class InformacaoPagamento
        {
            /// <summary>
            /// SeqTipo is a free string, and the constructor does not restrict it to FRST or RCUR.
            /// </summary>
            public string SeqTipo { get; set; }
            public string PmtInfId { get; set; }
            /// <summary>
            /// One collection date applies to every debit in the block, so debits with different
            /// dates need separate blocks.
            /// </summary>
            public DateTime DataCobranca { get; set; }
            public string NomeCredor { get; set; }
            /// <summary>
            /// IBAN, BIC and NumSEPA here belong to the creditor, unlike the IBAN and SwiftBic of
            /// each Movimentos, which belong to the debtor.
            /// </summary>
            public string IBAN { get; set; }
            public string BIC { get; set; }
            public string NumSEPA { get; set; }
            public List<Movimentos> Movs { get; set; }

            public InformacaoPagamento()
            {
            }

            public InformacaoPagamento(string SeqTipo, string PmtInfId, DateTime DataCobranca, string NomeCredor, string IBAN, string BIC, string NumSEPA, List<Movimentos> Movs)
            {
                this.SeqTipo = SeqTipo;
                this.PmtInfId = PmtInfId;
                this.DataCobranca = DataCobranca;
                this.NomeCredor = NomeCredor;
                this.IBAN = IBAN;
                this.BIC = BIC;
                this.NumSEPA = NumSEPA;
                this.Movs = Movs;
            }

            /// <summary>
            /// One debit of a debtor under a mandate.
            /// </summary>
            public class Movimentos
            {
                public string IBAN { get; set; }
                public string SwiftBic { get; set; }
                /// <summary>
                /// The amount is a double, and no rounding to cents happens in this class.
                /// </summary>
                public double Valor { get; set; }
                /// <summary>
                /// Mandato and DataAutorizacao are the mandate identifier and its signature date,
                /// both carried per debit.
                /// </summary>
                public string Mandato { get; set; }
                public DateTime DataAutorizacao { get; set; }
                public string NomeCliente { get; set; }
                public string Referencia { get; set; }
                public string TipoCobranca { get; set; }
                public string EstadoCobranca { get; set; }

                public Movimentos()
                {
                }

                public Movimentos(string IBAN, string SwiftBic, double Valor, string Mandato, DateTime DataAutorizacao, string NomeCliente, string Referencia, string TipoCobranca, string EstadoCobranca)
                {
                    this.IBAN = IBAN;
                    this.SwiftBic = SwiftBic;
                    this.Valor = Valor;
                    this.Mandato = Mandato;
                    this.DataAutorizacao = DataAutorizacao;
                    this.NomeCliente = NomeCliente;
                    this.Referencia = Referencia;
                    this.TipoCobranca = TipoCobranca;
                    this.EstadoCobranca = EstadoCobranca;
                }
            }
        }
    }
}
