namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Payment mode of the back office: code and description.
    /// </summary>
    public class ModosPagamento
    {
        public string CodMov { get; set; }
        public string Desc { get; set; }

        public ModosPagamento()
        {
        }
    }
}
