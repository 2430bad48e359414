/*
 * Log of one email of documents to a client. It records the recipient, client name and NIF, the
 * state, an optional error and the ids of the documents sent.
 */
using System;
using System.Collections.Generic;

namespace Faturacao.Logs.Models
{
    /// <summary>
    /// Envio de documentos por email a um cliente.
    /// </summary>
    public class EnvioDeEmail : IDesc
    {
        public string IDUser { get; set; }
        public DateTime Data { get; set; }
        public string EmailPara { get; set; }
        public string Estado { get; set; }
        public string NIF { get; set; }
        public string NomeCliente { get; set; }
        public string Erro { get; set; }
        public List<DocsEmail> Documentos { get; set; }

        public EnvioDeEmail()
        {
            // Starts empty so a new log never carries a null document list.
            this.Documentos = new List<DocsEmail>();
        }

        public string GetDescricaoParaLog()
        {
            string Descricao = "Email para " + EmailPara + " (" + NomeCliente + ", NIF " + NIF + "): " + Estado;
            // A null or empty Erro leaves the text ending at the state. Otherwise " - " and the
            // error are appended.
            if (!string.IsNullOrEmpty(Erro))
            {
                Descricao += " - " + Erro;
            }

            return Descricao;
        }

        /// <summary>
        /// Holds one sent document's id.
        /// </summary>
        public class DocsEmail
        {
            public string IDDoc { get; set; }
        }
    }
}
