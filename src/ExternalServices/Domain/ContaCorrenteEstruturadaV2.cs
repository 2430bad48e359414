using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Current account per customer as the back office's ExtratoCCGeral/v2 gives it.
    /// </summary>
    public class ContaCorrenteEstruturadaV2
    {
        public ContaCorrente LinhaCabecalho { get; set; }
        public List<ContaCorrente> LinhasDetalhe { get; set; }

        public ContaCorrenteEstruturadaV2()
        {
        }
    }
}
