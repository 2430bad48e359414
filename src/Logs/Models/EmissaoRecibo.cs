/*
 * Log of a receipt issue, described by its type, series and number.
 */
namespace Faturacao.Logs.Models
{
    public class EmissaoRecibo : Documento
    {
        public override string GetDescricaoParaLog()
        {
            return "Emissão do recibo " + IdentificacaoDoc();
        }
    }
}
