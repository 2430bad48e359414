namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Multibanco reference settings: entity, sub-entity and the provider's back-office key.
    /// </summary>
    public class IFTHENPAYConfig
    {
        public int Id { get; set; }
        public bool Ativo { get; set; }
        public string Enidade { get; set; }
        public string Subentidade { get; set; }
        public string APIKEY { get; set; }

        public IFTHENPAYConfig()
        {
        }
    }
}
