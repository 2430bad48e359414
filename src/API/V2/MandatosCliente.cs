using System.Collections.Generic;
using Faturacao.DAL;
using System.Linq;

namespace Faturacao.API.V2
{
    /// <summary>
    /// Gestão de Mandatos
    /// </summary>
    public class MandatosCliente : API
    {
        string CnnStr;

        /// <summary>
        /// Inicializa uma instância da classe <see cref="Faturacao.API.V2.MandatosCliente"/>.
        /// </summary>
        /// <param name="identCnn">String de ligação à DB</param>
        public MandatosCliente(string identCnn)
            : base(identCnn)
        {
            CnnStr = identCnn;
        }

        /// <summary>
        /// Get the specified id.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public Mandatos Get(int id)
        {
            using (var Db = DB.GetSession())
            {
                return Db.GetById<Mandatos>(id);
            }
        }

        /// <summary>
        /// Get this instance.
        /// </summary>
        public List<Mandatos> Get()
        {
            using (var Db = DB.GetSession())
            {
                return Db.Query<Mandatos>().ToList();
            }
        }

        public Dictionary<int, Mandatos> GetDcIdMandato()
        {
            var dicRes = new Dictionary<int, Mandatos>();
            var Ret = Get();

            foreach (var Mand in Ret)
            {
                // The duplicate check keeps the first mandate for each key, in the order the query
                // returns them.
                if (!dicRes.ContainsKey(Mand.Id))
                {
                    dicRes.Add(Mand.Id, Mand);
                }
            }

            return dicRes;
        }

        public Dictionary<string, Mandatos> GetDcIdStrMandato()
        {
            var dicRes = new Dictionary<string, Mandatos>();
            var Ret = Get();

            string idman;
            foreach (var Mand in Ret)
            {
                idman = Mand.GetMandatoStr();
                // When two mandates give the same GetMandatoStr value, only the first one returned
                // is kept.
                if (!dicRes.ContainsKey(idman))
                {
                    dicRes.Add(idman, Mand);
                }
            }

            return dicRes;
        }

        /// <summary>
        /// Obtém Mandatos ativos por NIF
        /// </summary>
        public Dictionary<string, Mandatos> GetDcNifsAtivos()
        {
            var dicRes = new Dictionary<string, Mandatos>();
            var Ret = GetAtivos();

            foreach (var Mand in Ret)
            {
                // SetAtivo leaves one active mandate per NIF; if the data breaks that rule, this
                // keeps only the first one found.
                if (!dicRes.ContainsKey(Mand.NIF))
                {
                    dicRes.Add(Mand.NIF, Mand);
                }
            }

            return dicRes;
        }

        /// <summary>
        /// Obter mandatos de um NIF
        /// </summary>
        /// <param name="NIF">NIF.</param>
        public List<Mandatos> GetNIF(string NIF)
        {
            using (var Db = DB.GetSession())
            {
                return Db.Query<Mandatos>()
                    .Where(x => x.NIF == NIF)
                    .ToList();
            }
        }

        /// <summary>
        /// Obter mandatos cujo estado é ativo
        /// </summary>
        public List<Mandatos> GetAtivos()
        {
            List<Mandatos> LstMan;
            using (var Db = DB.GetSession())
            {
                LstMan = Db.Query<Mandatos>()
                    .Where(x => x.AutorizacaoAtiva == true)
                    .ToList();
            }
            return LstMan;
        }

        /// <summary>
        /// Obter mandatos cujo estado é ativo.
        /// </summary>
        public List<Mandatos> GetAtivosPrimeiraCobranca()
        {
            List<Mandatos> LstMan;
            using (var Db = DB.GetSession())
            {
                LstMan = Db.Query<Mandatos>()
                    .Where(x => x.AutorizacaoAtiva == true && (x.EstadoEnvio == "" || x.EstadoEnvio == "FRST"))
                    .ToList();
            }
            return LstMan;
        }

        public Mandatos GetNIFAtivo(string NIF)
        {
            Mandatos Man;

            using (var Db = DB.GetSession())
            {
                // With more than one active mandate for the NIF, whichever the query returns first
                // wins. Returns null when none is active.
                Man = Db.Query<Mandatos>()
                    .Where(x => x.NIF == NIF && x.AutorizacaoAtiva == true)
                    .FirstOrDefault();
            }

            return Man;
        }


        /// <summary>
        /// Delete the specified Id.
        /// </summary>
        /// <param name="Id">Identifier.</param>
        public void Delete(int Id)
        {
            using (var Db = DB.GetSession())
            {
                Db.DeleteById<Mandatos>(Id);
            }
        }

        /// <summary>
        /// Faz com que o mandato passe a ativo ficando apenas um por NIF nesse stado
        /// </summary>
        public Mandatos SetAtivo(int Id)
        {
            // With no mandate of this Id nothing changes and null is returned.
            Mandatos Man = Get(Id);
            if (Man == null)
            {
                return null;
            }
            List<Mandatos> ListaMan = GetNIF(Man.NIF);
            // The list from GetNIF includes the mandate being activated, so it is saved once as
            // inactive and then saved again as active below. Until that last Save no mandate for
            // this NIF is active.
            foreach (var mand in ListaMan)
            {
                mand.EstadoEnvio = "FRST";
                mand.AutorizacaoAtiva = false;
                Save(mand);
            }
            // A newly activated mandate always restarts at "FRST", so GetAtivosPrimeiraCobranca
            // picks it up again.
            Man.EstadoEnvio = "FRST";
            Man.AutorizacaoAtiva = true;
            Save(Man);
            return Man;
        }

        /// <summary>
        /// Passa o estado de envio dos mandatos indicados ao respetivo tipo de cobrança
        /// </summary>
        public void MudaEstadoTipoCobranca(List<int> ListaIdsMand)
        {
            if (ListaIdsMand.Count == 0)
            {
                return;
            }
            // Only active mandates whose EstadoEnvio is "" or "FRST" are changed. Ids in the list
            // that are inactive or already past the first collection are left as they are.
            List<Mandatos> LstMan = GetAtivosPrimeiraCobranca();
            LstMan = LstMan.FindAll(x => ListaIdsMand.Contains(x.Id));

            foreach (var man in LstMan)
            {
                // EstadoEnvio takes the value of TipoCobranca, so after this the mandate leaves
                // the first-collection set unless TipoCobranca is "" or "FRST".
                man.EstadoEnvio = man.TipoCobranca;
                Save(man);
            }
        }

        /// <summary>
        /// Guarda os dados na BD
        /// </summary>
        /// <param name="Dados">Dados.</param>
        public Mandatos Save(Mandatos Dados)
        {
            using (var Db = DB.GetSession())
            {
                // Exists/Update/Insert is two separate calls on one session, not one atomic
                // upsert.
                if (Db.Exists<Mandatos>(Dados.Id))
                {
                    Db.Update<Mandatos>(Dados);
                }
                else
                {
                    Db.Insert<Mandatos>(Dados);
                }
                return Dados;
            }
        }
    }
}
