/*
 * Carries the outcome of one document request: the document's identity and value, the agenda line
 * GUID, and a success flag with its message.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class DocRequestInfo
    {
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }
        public string IDdoc { get; set; }
        public string LinhaAgGuid { get; set; }
        public string Mensagem { get; set; }
        public bool Sucesso { get; set; }
        public double Valor { get; set; }

        /// <summary>
        /// Defaults to success with empty strings, so a result reads as failed only when Sucesso is
        /// set to false. Numero and Valor start at zero.
        /// </summary>
        public DocRequestInfo()
        {
            TipoDoc = "";
            Serie = "";
            IDdoc = "";
            LinhaAgGuid = "";
            Mensagem = "";
            Sucesso = true;
        }
        public DocRequestInfo(string LinhaAgGuid, string IDdoc, string TipoDoc, string Serie, int Numero, double Valor, string Mensagem, bool Sucesso)
        {
            this.IDdoc = IDdoc;
            this.TipoDoc = TipoDoc;
            this.Serie = Serie;
            this.Numero = Numero;
            this.LinhaAgGuid = LinhaAgGuid;
            this.Mensagem = Mensagem;
            this.Sucesso = Sucesso;
            this.Valor = Valor;
        }
    }
}
