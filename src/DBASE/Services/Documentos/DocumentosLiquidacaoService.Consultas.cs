/*
 * Reads locally stored settlement documents by schedule and by external receipt id, and deletes a
 * stored receipt together with its lines. ExisteDoc and DeleteRecibo both go through GetRecibos,
 * which matches on ExternalIDRecibo without looking at Deleted. ExisteDoc therefore filters
 * deleted rows itself, while DeleteRecibo removes every match, deleted or not.
 */
using System.Collections.Generic;
using Faturacao.DBASE.Models.Documentos;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Services.Documentos
{
    public partial class DocumentosLiquidacaoService
    {
        public List<DocumentoDeLiquidacao> GetDocumentosAgenda(int IdAgenda)
        {
            using (var db = DBFactory.Open())
            {
                // Rows flagged Deleted are left out, so a schedule with only deleted settlements
                // gives an empty list.
                return db.Select<DocumentoDeLiquidacao>(x => x.IdAgenda == IdAgenda && !x.Deleted);
            }
        }

        /// <summary>
        /// Verdadeiro quando o recibo externo já está guardado (e não apagado).
        /// </summary>
        public bool ExisteDoc(string IdRecibo)
        {
            // A receipt that is stored only as deleted rows counts as absent.
            return GetRecibos(IdRecibo).Exists(x => !x.Deleted);
        }

        /// <summary>
        /// Apaga o recibo externo guardado e as suas linhas.
        /// </summary>
        public void DeleteRecibo(string IdDoc)
        {
            foreach (var Recibo in GetRecibos(IdDoc))
            {
                List<LinhaDocumentoDeLiquidacao> Linhas;
                using (var db = DBFactory.Open())
                {
                    // Lines are matched by the local ID of the stored receipt, not by the external
                    // id, and deleted lines are included.
                    Linhas = db.Select<LinhaDocumentoDeLiquidacao>(x => x.IdDocumentoLiquidacao == Recibo.ID);
                }
                foreach (var Linha in Linhas)
                {
                    // Each line is deleted by ID before its header, one call per row.
                    Delete<LinhaDocumentoDeLiquidacao>(Linha.ID);
                }
                Delete<DocumentoDeLiquidacao>(Recibo.ID);
            }
        }

        List<DocumentoDeLiquidacao> GetRecibos(string IdRecibo)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<DocumentoDeLiquidacao>(x => x.ExternalIDRecibo == IdRecibo);
            }
        }
    }
}
