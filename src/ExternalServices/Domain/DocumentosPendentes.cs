/*
 * Holds one open document of a customer, with its total, the amount still pending, a flag for an
 * unpaid fine and the pending lines behind it.
 */
using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// An open document of a customer with its pending lines.
    /// </summary>
    public class DocumentosPendentes
    {
        public string IdDoc { get; set; }
        public string TipoDoc { get; set; }
        public string Documento { get; set; }
        public string Nif { get; set; }
        public string NomeCliente { get; set; }
        /// <summary>
        /// The due date is held as text, not as a DateTime.
        /// </summary>
        public string DataVencStr { get; set; }
        public double Total { get; set; }
        public double Pendente { get; set; }
        public bool TemMultaPendente { get; set; }
        /// <summary>
        /// The list stays null unless it is set.
        /// </summary>
        public List<LinhaPendentes> LinhasPendentes { get; set; }

        public DocumentosPendentes()
        {
        }
    }
}
