/*
 * Create, read, update and delete operations for Multa records. Each method opens its own session
 * from DAL.DB, runs one query or write, and disposes the session before it returns, so calls share
 * no session or transaction.
 */
using Faturacao.ExternalServices.Domain;
using System.Collections.Generic;
using System.Linq;

namespace Faturacao.API.V2
{
    public class APIMultas : API
    {
        string CnnStr;

        public APIMultas(string identCnn) : base(identCnn)
        {
            this.CnnStr = identCnn;
        }

        public Multa Get(int id)
        {
            using (var session = DAL.DB.GetSession())
            {
                // FirstOrDefault yields null when no row has this id.
                return session.Query<Multa>().Where(x => x.Id == id).FirstOrDefault();
            }
        }

        public List<Multa> GetAll()
        {
            using (var session = DAL.DB.GetSession())
            {
                return session.Query<Multa>().ToList().ToList();
            }
        }

        public Multa Save(Multa multa)
        {
            using (var session = DAL.DB.GetSession())
            {
                // Insert or update is chosen by Id: an existing row is updated, otherwise a new
                // one is inserted, and the same instance is returned either way.
                if(session.Exists<Multa>(multa.Id))
                {
                    session.Update<Multa>(multa);
                }
                else
                {
                    session.Insert<Multa>(multa);
                }

                return multa;
            }
        }

        public void Delete(int id)
        {
            using (var session = DAL.DB.GetSession())
            {
                session.DeleteById<Multa>(id);
            }
        }
    }
}
