namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// GUID of an earlier document request whose state is asked of the back office.
    /// </summary>
    public class GuidPedidos
    {
        public string DocGuid { get; set; }

        public GuidPedidos()
        {
        }
    }
}
