/*
 * Log of an invoice-receipt issue; its text is the same as EmissaoDocumento's.
 */
namespace Faturacao.Logs.Models
{
    public class EmissaoFaturaRecibo : Documento
    {
        public override string GetDescricaoParaLog()
        {
            return "Emissão do documento " + IdentificacaoDoc();
        }
    }
}
