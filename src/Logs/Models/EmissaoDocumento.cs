/*
 * Log of a document issue, described by its type, series and number.
 */
namespace Faturacao.Logs.Models
{
    public class EmissaoDocumento : Documento
    {
        public override string GetDescricaoParaLog()
        {
            return "Emissão do documento " + IdentificacaoDoc();
        }
    }
}
