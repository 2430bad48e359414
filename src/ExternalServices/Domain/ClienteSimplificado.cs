namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Customer in the back office's short customer list.
    /// </summary>
    public class ClienteSimplificado
    {
        public string CodEntidade { get; set; }
        public string Nome { get; set; }
        public string Nif { get; set; }

        public ClienteSimplificado()
        {
        }
    }
}
