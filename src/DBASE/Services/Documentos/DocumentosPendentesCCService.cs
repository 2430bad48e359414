/*
 * Reads pending current-account movements, either all of them or only those of one schedule.
 */
using System.Collections.Generic;
using Faturacao.DBASE.Models.Documentos;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Services.Documentos
{
    /// <summary>
    /// Movimentos pendentes da conta corrente (tabela FATURACAO_DocumentoPendenteCC).
    /// </summary>
    public class DocumentosPendentesCCService : BaseService
    {
        public List<DocumentoPendenteCC> GetDocumentos()
        {
            return Get<DocumentoPendenteCC>();
        }

        public List<DocumentoPendenteCC> GetDocumentosAgenda(int IdAgenda)
        {
            using (var db = DBFactory.Open())
            {
                // There is no Deleted filter here, so every row with this schedule id is returned.
                return db.Select<DocumentoPendenteCC>(x => x.IdAgenda == IdAgenda);
            }
        }
    }
}
