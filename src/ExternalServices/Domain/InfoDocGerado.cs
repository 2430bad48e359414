namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// The generated document that a receipt line settles.
    /// </summary>
    public class InfoDocGerado
    {
        public string IDdoc { get; set; }
        public string TipoDocumento { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }

        public InfoDocGerado()
        {
        }
    }
}
