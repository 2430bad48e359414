namespace Faturacao.ExternalServices.IFTHENPAY
{
    /// <summary>
    /// One paid Multibanco reference as the provider reports it.
    /// </summary>
    public class PagamentoMB
    {
        public string Referencia { get; set; }
        public string Valor { get; set; }
        public string DtHrPagamento { get; set; }
        public string MensagemErro { get; set; }

        public PagamentoMB()
        {
        }
    }
}
