/*
 * Pairs a document type code and its description with a Natureza marker that classes the document
 * as debit, credit or other.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class TipoDocNatureza
    {

        public string Documento { get; set; }
        public string Descricao { get; set; }

        /// <summary>
        ///  1 - >Nota de Débito
        /// -1 -> Nota de Crédido
        /// 0 -> Resto dos documentos
        /// </summary>
        public string Natureza { get; set; } //1 - >Documentoa ; -1 -> Crédido, 0 -> Outros

        public TipoDocNatureza()
        {
            // The parameterless constructor uses empty strings, so an unset record has a Natureza
            // that is none of the three documented codes.
            this.Documento = "";
            this.Descricao = "";
            this.Natureza = "";
        }

        public TipoDocNatureza(string TipoDoc, string Desc, string Natureza)
        {
            this.Documento = TipoDoc;
            this.Descricao = Desc;
            this.Natureza = Natureza;
        }
    }
}
