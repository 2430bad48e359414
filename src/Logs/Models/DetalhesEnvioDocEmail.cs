using System.Collections.Generic;

namespace Faturacao.Logs.Models
{
    /// <summary>
    /// Número de envios por email de um documento e os erros desses envios.
    /// </summary>
    public class DetalhesEnvioDocEmail
    {
        public string IdDoc { get; set; }
        public int NumEnvios { get; set; }
        public List<string> Erros { get; set; }

        public DetalhesEnvioDocEmail()
        {
            this.Erros = new List<string>();
        }

        public DetalhesEnvioDocEmail(string idDoc, int numEnvios, List<string> erros)
        {
            this.IdDoc = idDoc;
            this.NumEnvios = numEnvios;
            this.Erros = erros;
        }
    }
}
