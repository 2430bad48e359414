/*
 * Pairs a receipt header with its lines in memory. The two-argument constructor keeps the list
 * passed in rather than a copy, and the default constructor leaves both properties null.
 */
using System.Collections.Generic;

namespace Faturacao.DBASE.Models.Documentos
{
    /// <summary>
    /// Recibo gravado com as suas linhas.
    /// </summary>
    public class ReciboLinhas
    {
        public DocumentoDeLiquidacao Recibo { get; set; }
        public List<LinhaDocumentoDeLiquidacao> Linhas { get; set; }

        public ReciboLinhas()
        {
        }

        public ReciboLinhas(DocumentoDeLiquidacao Recibo, List<LinhaDocumentoDeLiquidacao> Linhas)
        {
            this.Recibo = Recibo;
            this.Linhas = Linhas;
        }
    }
}
