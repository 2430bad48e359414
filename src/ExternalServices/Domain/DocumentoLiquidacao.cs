namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Settlement document (receipt, auto-liquidation) that goes with a document.
    /// </summary>
    public class DocumentoLiquidacao
    {
        public string TipoDocumento { get; set; }

        public DocumentoLiquidacao()
        {
        }
    }
}
