using System.Collections.Generic;
using InovarMais.Core;
using InovarMais.Core.Shared;
using SisoDb;

namespace Faturacao.DAL
{
    /// <summary>
    /// Sessões da base de documentos (SisoDb) na ligação principal; a base é aberta uma vez por string de ligação.
    /// </summary>
    public static class DB
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, ISisoDatabase> Bases = new Dictionary<string, ISisoDatabase>();

        public static ISession GetSession()
        {
            string CnnStr = SQL.GetConnectionString(BdItem.Principal);
            ISisoDatabase Db;

            lock (gate)
            {
                if (!Bases.TryGetValue(CnnStr, out Db))
                {
                    Db = CnnStr.CreateSqliteDb();
                    Bases.Add(CnnStr, Db);
                }
            }

            return Db.BeginSession();
        }
    }
}
