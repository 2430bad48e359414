using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// A staff member with one permission per function.
    /// </summary>
    public class FuncionarioPermissoes
    {
        public int FK_Funcionario { get; set; }
        public string Nome { get; set; }
        public List<PermissaoFuncionario> Permissoes { get; set; }

        public FuncionarioPermissoes()
        {
        }
    }
}
