namespace Faturacao
{
    /// <summary>
    /// Dados do credor usados nos ficheiros SEPA de débito direto.
    /// </summary>
    public class DadosCredor
    {
        public int Id { get; set; }
        public string NumSEPA { get; set; }
        public string NomeCredor { get; set; }
        public string IBAN { get; set; }
        public string BIC { get; set; }

        public DadosCredor()
        {
            this.NumSEPA = "";
            this.NomeCredor = "";
            this.IBAN = "";
            this.BIC = "";
        }
    }
}
