/*
 * Stores and reads observation records for documents through a SisoDb session taken from the
 * inherited DB. Each method opens and disposes its own session.
 */
using System.Collections.Generic;
using System.Linq;
using Faturacao;
using Faturacao.DAL;
using SisoDb;

namespace Faturacao.API.V1
{
	public class APIDocumentoObservacoes : API
	{
        private string CnnStr;

        public APIDocumentoObservacoes(string identCnn) : base(identCnn) 
        { 
            CnnStr = identCnn;
        }

        public ExternalServices.Domain.DocumentoObservacoes Save(ExternalServices.Domain.DocumentoObservacoes docObs)
        {
            // Exists on the Id decides between Update and Insert, so a record whose Id is not yet
            // stored is added as new; the same object is returned.
            using (SisoDb.ISession dbSession = DB.GetSession())
            {
                if (dbSession.Exists<ExternalServices.Domain.DocumentoObservacoes>(docObs.Id))
                {
                    dbSession.Update<ExternalServices.Domain.DocumentoObservacoes>(docObs);
                }
                else
                {
                    dbSession.Insert<ExternalServices.Domain.DocumentoObservacoes>(docObs);
                }

                return docObs;
            }
        }

		public ExternalServices.Domain.DocumentoObservacoes Get(string IdDoc)
		{
			using (SisoDb.ISession dbSession = DB.GetSession())
            {
                // Returns null when no record has this IdDoc, because DefaultIfEmpty then yields a
                // single null; with several matches only the first is returned.
                return dbSession.Query<ExternalServices.Domain.DocumentoObservacoes>().Where(x => x.IdDoc == IdDoc).ToList().DefaultIfEmpty().FirstOrDefault();
            }
		}
		
		public List<ExternalServices.Domain.DocumentoObservacoes> Get()
		{
			using (SisoDb.ISession dbSession = DB.GetSession())
            {
				return dbSession.Query<ExternalServices.Domain.DocumentoObservacoes>().ToList();
			}
		}
    }
}
