namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// A staff member (user of the application).
    /// </summary>
    public class Funcionario
    {
        public int PK_Funcionario { get; set; }
        public string Nome { get; set; }

        public Funcionario()
        {
        }
    }
}
