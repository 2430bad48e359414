/*
 * Holds one line of a payment plan: product, value, VAT, discount, the expected billing date, and
 * an optional credit or debit note with its value, planned date and rate. Each constructor gives
 * the line a new GUID string in IdLinha, so two lines built from identical values still have
 * different ids.
 */
using System;

namespace Faturacao
{
    public class LinhasPlano
    {
        public int IdPlano { get; set; }
        public int IdProduto { get; set; }
        public string NomeProduto { get; set; }
        public double Valor { get; set; }
        public int Iva { get; set; }
        public DateTime DataFaturacaoEsperada { get; set; }
        public DateTime AplicavelAte { get; set; }
        public string Descricao { get; set; }
        public double Desconto { get; set; }
        public double PrSD { get; set; }
        public string Referencia { get; set; }
        public bool NotaCredito { get; set; }
        public string IdLinha { get; set; }
        public double ValorNC { get; set; }
        public DateTime DataPrevNC { get; set; }
        public bool NotaDebito { get; set; }
        public double ValorND { get; set; }
        public DateTime DataPrevND { get; set; }
        public double TxDescontoNC { get; set; }


        /// <summary>
        /// DataPrevNC and DataPrevND get a fixed early date rather than DateTime.MinValue, while
        /// DataFaturacaoEsperada and AplicavelAte stay at DateTime.MinValue. Referencia stays null
        /// and Desconto, PrSD and the note amounts and rate stay 0.
        /// </summary>
        public LinhasPlano()
        {
            this.IdPlano = 0;
            this.IdProduto = 0;
            this.NomeProduto = "";
            this.Valor = 0;
            this.Iva = 0;
            this.Descricao = "";
            this.IdLinha = Guid.NewGuid().ToString();
            this.DataPrevNC = new DateTime(1900,1,1);
            this.DataPrevND = new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// IdLinha is not a parameter, so a line rebuilt from another line's values gets a new id.
        /// Assign IdLinha afterwards to keep the original identity.
        /// </summary>
        public LinhasPlano(int IdPlano, int IdProduto, string NomeProduto, double Valor, int Iva, DateTime DataFaturacao, DateTime AplicavelAte, string Descricao, double Desconto,
            string _Referencia, bool NotaDeCredito, double ValorNC, DateTime DataPrevNC, bool NotaDebito, double ValorND, DateTime DataPrevND, double TxDescontoNC)
        {
            this.IdPlano = IdPlano;
            this.IdProduto = IdProduto;
            this.NomeProduto = NomeProduto;
            this.Valor = Valor;
            this.Iva = Iva;
            this.DataFaturacaoEsperada = DataFaturacao;
            this.AplicavelAte = AplicavelAte;
            this.Descricao = Descricao;
            this.Desconto = Desconto;
            this.Referencia = _Referencia;
            this.NotaCredito = NotaDeCredito;
            this.IdLinha = Guid.NewGuid().ToString();
           this.ValorNC = ValorNC;
            this.DataPrevNC = DataPrevNC;
            this.NotaDebito = NotaDebito;
            this.ValorND = ValorND;
            this.DataPrevND = DataPrevND;
            this.TxDescontoNC = TxDescontoNC;
        }


    }
}
