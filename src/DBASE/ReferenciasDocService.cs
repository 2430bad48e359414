using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE.Models;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE
{
    /// <summary>
    /// Referências de pagamento geradas para os documentos (tabela ReferenciaGeradaDocFat).
    /// Quando um documento tem várias referências vale a mais recente; as apagadas (Deleted) não contam.
    /// </summary>
    public class ReferenciasDocService : BaseService
    {
        public ReferenciaGeradaDocFat Save(ReferenciaGeradaDocFat Referencia, string Utilizador)
        {
            return Save<ReferenciaGeradaDocFat>(Referencia, Utilizador);
        }

        /// <summary>
        /// null quando o documento não tem referência.
        /// </summary>
        public ReferenciaGeradaDocFat DaInfoReferenciaMBDoDocumento(string IdDoc)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<ReferenciaGeradaDocFat>(x => x.IDDoc == IdDoc && !x.Deleted).OrderByDescending(x => x.ID).FirstOrDefault();
            }
        }

        /// <summary>
        /// "" quando o documento não tem referência.
        /// </summary>
        public string DaReferenciaMBDoDocumento(string IdDoc)
        {
            var Info = DaInfoReferenciaMBDoDocumento(IdDoc);
            return Info == null ? "" : Info.ReferenciaGerada;
        }

        /// <summary>
        /// IdDoc -> referência, só dos documentos que têm referência.
        /// </summary>
        public Dictionary<string, string> DaDicIdDocReferenciaMBDoDocumento(List<string> IdsDoc)
        {
            var Res = new Dictionary<string, string>();
            using (var db = DBFactory.Open())
            {
                foreach (var R in db.Select<ReferenciaGeradaDocFat>(x => IdsDoc.Contains(x.IDDoc) && !x.Deleted).OrderBy(x => x.ID))
                {
                    Res[R.IDDoc] = R.ReferenciaGerada;
                }
            }
            return Res;
        }

        /// <summary>
        /// Referência -> IdDoc, só das referências encontradas.
        /// </summary>
        public Dictionary<string, string> GetDocumntosDasReferencias(List<string> Referencias)
        {
            var Res = new Dictionary<string, string>();
            foreach (var R in GetDocumntosCompletosDasReferencias(Referencias).OrderBy(x => x.ID))
            {
                Res[R.ReferenciaGerada] = R.IDDoc;
            }
            return Res;
        }

        public List<ReferenciaGeradaDocFat> GetDocumntosCompletosDasReferencias(List<string> Referencias)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<ReferenciaGeradaDocFat>(x => Referencias.Contains(x.ReferenciaGerada) && !x.Deleted);
            }
        }
    }
}
