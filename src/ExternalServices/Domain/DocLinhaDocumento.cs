/*
 * Pairs one DocumentosHistorico with its list of LinhaPendentes; the constructor stores both
 * references as given, without checks.
 */
using System.Collections.Generic;
namespace Faturacao.ExternalServices.Domain
{
    public class DocLinhaDocumento
    {
        public DocumentosHistorico Doc { get; set; }
        public List<LinhaPendentes> LinhasDoc { get; set; }

        public DocLinhaDocumento(DocumentosHistorico Doc, List<LinhaPendentes> LinhasDoc)
        {
            this.Doc = Doc;
            this.LinhasDoc = LinhasDoc;
        }
    }
}
