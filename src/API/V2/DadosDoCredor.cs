/*
 * Reads and saves creditor data (DadosCredor) by Id through a SisoDb session opened for each call.
 */
using SisoDb;
using Faturacao.DAL;

namespace Faturacao.API.V2
{
    public class DadosDoCredor : API
    {
        private string CnnStr;

        public DadosDoCredor(string identCnn) : base(identCnn) 
        { 
            CnnStr = identCnn;
        }

        /*Vai buscar os dados*/
        public DadosCredor Get(int id)
        {
            using (SisoDb.ISession dbSession = DB.GetSession())
            {
                return dbSession.GetById<DadosCredor>(id);
            }
        }

        /*Grava os dados*/
        public DadosCredor Save(DadosCredor Dados)
        {
            using (SisoDb.ISession dbSession = DB.GetSession())
            {
                // An Id that already exists is updated and any other is inserted; the same object
                // is returned to the caller.
                if (dbSession.Exists<DadosCredor>(Dados.Id))
                {
                    dbSession.Update<DadosCredor>(Dados);
                }
                else
                {
                    dbSession.Insert<DadosCredor>(Dados);
                }

                return Dados;
            }
        }
    }
}
