/*
 * Holds one receipt: a Liquidacao header in Recibo and its LinhasLiquidacao lines in LinhaRecibo;
 * the parameterless constructor creates both empty, so neither starts null.
 */
namespace Faturacao.ExternalServices.Domain
{
    using System.Collections.Generic;

    public class DocumentoRecibo
    {
        public Liquidacao Recibo { get; set; }
        public List<LinhasLiquidacao> LinhaRecibo { get; set; }

        public DocumentoRecibo()
        {
            this.Recibo = new Liquidacao();
            this.LinhaRecibo = new List<LinhasLiquidacao>();
        }

        public DocumentoRecibo(Liquidacao Recibo, List<LinhasLiquidacao> LinhaRecibo)
        {
            this.Recibo = Recibo;
            this.LinhaRecibo = LinhaRecibo;
        }
    }
}
