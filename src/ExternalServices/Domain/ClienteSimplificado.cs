namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Customer in the back office's short customer list.
    /// </summary>
    public class ClienteSimplificado
    {
        public ClienteSimplificado()
        {
        }
    }
}
