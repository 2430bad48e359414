namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// The generated document that a receipt line settles.
    /// </summary>
    public class InfoDocGerado
    {
        public InfoDocGerado()
        {
        }
    }
}
