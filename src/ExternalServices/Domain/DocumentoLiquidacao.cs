using System;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Settlement document (receipt, auto-liquidation) that goes with a document.
    /// </summary>
    public class DocumentoLiquidacao
    {
        public string TipoDocumento { get; set; }
        public string IDdoc { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }
        public DateTime DataDoc { get; set; }
        public double TotalDocumento { get; set; }

        public DocumentoLiquidacao()
        {
        }
    }
}
