/*
 * Holds the identifying fields of a document and formats them as a display name: external type, a
 * space, then series and number separated by a slash. The static overload builds the same text
 * from a passed instance.
 */
using System.Web;

namespace Faturacao.DBASE.Models.Documentos
{
    public class IdentDocumento
    {
        
        public enum Natureza
        {
            Debito = 0,
            Credito = 1
        }

        public string IDdoc { get; set; }
        public string TipoDoc { get; set; }
        public string TipoDocExternal { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }
        public IdentDocumento(string IDdoc,string TipoDoc,string TipoDocExternal,string Serie,int Numero)
        {
            this.IDdoc = IDdoc;
            this.TipoDoc = TipoDoc;
            this.TipoDocExternal = TipoDocExternal;
            this.Serie = Serie;
            this.Numero = Numero;
        }
        public string GetNomeDoc()
        {
            return TipoDocExternal+" "+Serie+"/"+Numero;
        }

        /// <summary>
        /// Example: TipoDocExternal "FT", Serie "A", Numero 12 gives "FT A/12". A null Doc throws a
        /// NullReferenceException on the first member access.
        /// </summary>
        public static string GetNomeDoc(IdentDocumento Doc)
        {
            return Doc.TipoDocExternal + " " + Doc.Serie + "/" + Doc.Numero;
        }

    }
}
