/*
 * Log model for a confirmed document with repeated products. Its description joins the collected
 * details with "; ".
 */
using System.Collections.Generic;

namespace Faturacao.Logs.Models
{
    /// <summary>
    /// O utilizador confirmou criar um documento com produtos repetidos.
    /// </summary>
    public class AfirmouCriarDocProdutosRepetidos : IDesc
    {
        public string IDUser { get; set; }
        public List<string> Detalhes { get; set; }

        public AfirmouCriarDocProdutosRepetidos()
        {
            // Starts empty so the description can be built without a null list. With no details,
            // the text ends right after the colon.
            this.Detalhes = new List<string>();
        }

        public string GetDescricaoParaLog()
        {
            return "Criou documento com produtos repetidos: " + string.Join("; ", Detalhes);
        }
    }
}
