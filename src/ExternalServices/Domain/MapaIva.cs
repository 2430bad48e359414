namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// One row of the back office's VAT report.
    /// </summary>
    public class MapaIva
    {
        public MapaIva()
        {
        }
    }
}
