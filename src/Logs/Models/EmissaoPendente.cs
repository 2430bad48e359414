/*
 * Log of a pending document's issue, described by its type, series and number.
 */
namespace Faturacao.Logs.Models
{
    public class EmissaoPendente : Documento
    {
        public override string GetDescricaoParaLog()
        {
            return "Emissão do documento pendente " + IdentificacaoDoc();
        }
    }
}
