/*
 * Outcome of an operation: a success flag plus a message.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class ResultadoOperacao
    {
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
    }
}
