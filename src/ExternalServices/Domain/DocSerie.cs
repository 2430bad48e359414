/*
 * Holds a TipoDoc, its TipoDocGalmelio counterpart and a Serie, all settable strings left null.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class DocSerie
    {
        public string TipoDoc { get; set; }
        public string TipoDocGalmelio { get; set; }
        public string Serie { get; set; }

        public DocSerie()
        {
            
        }
    }
}
