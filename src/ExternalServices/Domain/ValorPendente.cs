namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Pending value of one document, keyed by its id.
    /// </summary>
    public class ValorPendente
    {
        public string IdDoc { get; set; }
        public double Pendente { get; set; }

        public ValorPendente()
        {
        }
    }
}
