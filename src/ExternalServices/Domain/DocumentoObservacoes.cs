namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Notes kept locally for a back-office document.
    /// </summary>
    public class DocumentoObservacoes
    {
        public int Id { get; set; }
        public string IdDoc { get; set; }
        public string Observacoes { get; set; }

        public DocumentoObservacoes()
        {
        }
    }
}
