/*
 * Reads and saves locally stored sale documents. Every filtered read goes through Ler, which opens
 * a connection, runs the expression as an OrmLite select and closes the connection. None of these
 * filters checks a Deleted flag.
 */
using System.Collections.Generic;
using Faturacao.DBASE.Models.Documentos;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Services.Documentos
{
    /// <summary>
    /// Documentos de venda guardados (tabela FATURACAO_DocumentoDeVenda).
    /// </summary>
    public class DocumentosVendaService : BaseService
    {
        public List<DocumentoDeVenda> GetDocumentos()
        {
            return Get<DocumentoDeVenda>();
        }

        public List<DocumentoDeVenda> GetDocumentosAgenda(int IdAgenda)
        {
            return Ler(x => x.IdAgenda == IdAgenda);
        }

        public List<DocumentoDeVenda> GetDocumentosAgenda(List<int> IdsAgenda)
        {
            // The Contains call is turned into an SQL IN over the given schedule ids.
            return Ler(x => IdsAgenda.Contains(x.IdAgenda));
        }

        /// <summary>
        /// Documentos ligados a alguma agenda.
        /// </summary>
        public IEnumerable<DocumentoDeVenda> GetDocumentosAgenda()
        {
            // Rows with an IdAgenda of zero or below are treated as having no schedule.
            return Ler(x => x.IdAgenda > 0);
        }

        public IEnumerable<DocumentoDeVenda> GetDocumentosIds(List<string> ExternalIds)
        {
            return Ler(x => ExternalIds.Contains(x.ExternalIDdoc));
        }

        public bool ExisteDoc(string ExternalId)
        {
            // All rows with this external id are loaded just to test the count.
            return Ler(x => x.ExternalIDdoc == ExternalId).Count > 0;
        }

        public DocumentoDeVenda SaveDocumento(DocumentoDeVenda Doc, string Utilizador)
        {
            return Save(Doc, Utilizador);
        }

        /// <summary>
        /// The expression is passed to OrmLite as is, so it must be translatable to SQL.
        /// </summary>
        List<DocumentoDeVenda> Ler(System.Linq.Expressions.Expression<System.Func<DocumentoDeVenda, bool>> Filtro)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<DocumentoDeVenda>(Filtro);
            }
        }
    }
}
