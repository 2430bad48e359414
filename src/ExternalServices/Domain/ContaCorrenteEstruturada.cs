using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Current account of one customer: a totals line and one line per document.
    /// </summary>
    public class ContaCorrenteEstruturada
    {
        public ContaCorrente LinhaCabecalho { get; set; }
        public List<ContaCorrente> LinhasDetalhe { get; set; }

        public ContaCorrenteEstruturada()
        {
            LinhaCabecalho = new ContaCorrente();
            LinhasDetalhe = new List<ContaCorrente>();
        }
    }
}
