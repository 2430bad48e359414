/*
 * Reads, deletes and saves SEPA file records, and each call opens its own session from
 * DB.GetSession. Constructing the class first runs the shared database setup of the API base.
 */
using Faturacao.DAL;
using Faturacao.DBASE.Services.Agendas;
using Faturacao.Helpers;
using InovarMais.Core;
using SisoDb;
using System.Collections.Generic;
using System.Linq;

namespace Faturacao.API.V2
{
    public class FichSEPA : API
    {
        string CnnStr;

        public FichSEPA(string identCnn) : base(identCnn)
        {
            CnnStr = identCnn;
        }

        public FicheiroSEPA Get(int id)
        {
            using (var db = DB.GetSession())
            {
                return db.GetById<FicheiroSEPA>(id);
            }
        }

        public List<FicheiroSEPA> Get()
        {
            using (var db = DB.GetSession())
            {
                return db.Query<FicheiroSEPA>().ToList().ToList();
            }
        }

        public int GetMaxId()
        {
            int valRet = 0;
            using (var session = DB.GetSession())
            {
                // Loads every record to find the largest Id, and returns 0 when there are none;
                // ids 3 and 7 give 7.
                var lst = session.Query<FicheiroSEPA>().ToList().ToList();
                if (lst.Count > 0)
                    valRet = lst.Max(x => x.Id);
            }
            return valRet;
        }

        public void Delete(int IdFicheiro)
        {
            using (var db = DB.GetSession())
            {
                db.DeleteById<FicheiroSEPA>(IdFicheiro);
            }
        }

        public FicheiroSEPA Save(FicheiroSEPA Dados)
        {
            using (var db = DB.GetSession())
            {
                if (db.Exists<FicheiroSEPA>(Dados.Id))
                {
                    db.Update(Dados);
                }
                else
                {
                    // On a new record SetMsgId is called after Insert and saved by a second
                    // Update. The update branch never calls it, and both branches return the same
                    // object that was saved.
                    db.Insert(Dados);
                    Dados.SetMsgId();
                    db.Update(Dados);
                }

                return Dados;
            }
        }
    }
}
