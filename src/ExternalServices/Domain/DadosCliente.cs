namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Customer of a document as the back office keeps it, with the local student and payer ids.
    /// </summary>
    public class DadosCliente
    {
        public string CodEntidade { get; set; }
        public string Nome { get; set; }
        public string Nif { get; set; }
        public string NIFFaturacao { get; set; }
        public string Morada { get; set; }
        public string CodPostal { get; set; }
        public string Localidade { get; set; }
        public string Country { get; set; }
        public string Moeda { get; set; }
        public int IdAluno { get; set; }
        public int NumProcesso { get; set; }
        public int IdResponsavel { get; set; }

        public DadosCliente()
        {
        }

        public DadosCliente Clone()
        {
            return (DadosCliente)MemberwiseClone();
        }
    }
}
