namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Date of the latest document of a series, as the back office gives it.
    /// </summary>
    public class DataUltimoDocumento
    {
        public DataUltimoDocumento()
        {
        }
    }
}
