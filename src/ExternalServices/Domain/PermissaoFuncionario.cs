namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Whether a staff member may use one function.
    /// </summary>
    public class PermissaoFuncionario
    {
        public int Id { get; set; }
        public int FK_Func { get; set; }
        public TipoFuncionalidade Funcionalidade { get; set; }
        public bool Permite { get; set; }

        public PermissaoFuncionario()
        {
        }
    }
}
