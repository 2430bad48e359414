namespace Faturacao.Logs.Models
{
    /// <summary>
    /// Documento inserido na agenda de um utilizador por outro (administrador).
    /// </summary>
    public class AuxInseriuDocAgenda : Documento
    {
        public int IdAgenda { get; set; }
        public string Mensagem { get; set; }

        public override string GetDescricaoParaLog()
        {
            return "Documento " + IdentificacaoDoc() + " inserido na agenda " + IdAgenda + ": " + Mensagem;
        }
    }
}
