/*
 * Log of a cancellation, described by type, series, number and the outcome text.
 */
namespace Faturacao.Logs.Models
{
    public class AnularDocumento : Documento
    {
        public string Resultado { get; set; }

        public override string GetDescricaoParaLog()
        {
            return "Anulação do documento " + IdentificacaoDoc() + ": " + Resultado;
        }
    }
}
