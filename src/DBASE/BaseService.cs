/*
 * Gives subclasses generic read, save and delete helpers over OrmLite. Each helper opens its own
 * connection from the shared static DBFactory and disposes it when the call returns.
 * CheckConnection points both stored connection strings at the given identifier and rebuilds
 * DBFactory once per process. Calls made before it use the factory built from the initial
 * connection string.
 */
using Faturacao.DBASE.Models;
using ServiceStack.OrmLite;
using System.Collections.Generic;
using System.Data;
using InovarMais.Core;
using InovarMais.Core.Shared;
using ServiceStack.Text;
using System;

namespace Faturacao.DBASE
{
	public class BaseService 
	{
		private static bool initialized;
		private static bool TabelasVerificadas = false;

		public static OrmLiteConnectionFactory DBFactory = new OrmLiteConnectionFactory(InovarMais.Core.SQL.GetConnectionString(BdItem.GestaoFaturacao), SqlServerDialect.Provider);

		protected List<T> Get<T>() where T : BaseModel
		{
			using (IDbConnection dbConn = DBFactory.Open())
			{
				return dbConn.Select<T>();
			}
		}

		protected T Save<T>(T entity, string Utilizador) where T : BaseModel, new()
		{
			using (IDbConnection dbConn = DBFactory.Open())
			{
				return dbConn.Save<T>(entity, Utilizador);
			}
		}

		protected Boolean Delete<T>(int id) where T : BaseModel, new()
		{
			using (IDbConnection dbConn = DBFactory.Open())
			{
				dbConn.DeleteById<T>(id);
				return true;
			}
		}

		protected Boolean DeleteAll<T>() where T : BaseModel, new()
		{
			using (IDbConnection dbConn = DBFactory.Open())
			{
				dbConn.DeleteAll<T>();
				return true;
			}
		}

		static readonly object gate = new object();
        public static void CheckConnection(string identCnn)
		{
			// Fast path without the lock. The second check inside the lock stops two threads that
			// both got past here from initialising twice. Once set, later calls with a different
			// identCnn have no effect.
			if (initialized)
				return;

			lock (gate)
			{
				if (initialized)
					return;
							
				InovarMais.Core.SQL.SetConnectionString(BdItem.GestaoFaturacao, identCnn);
				InovarMais.Core.SQL.SetConnectionString(BdItem.FaturacaoDB, identCnn);
				// Rebuilt so that helpers opening connections afterwards use the new connection
				// string.
				DBFactory = new OrmLiteConnectionFactory(InovarMais.Core.SQL.GetConnectionString(BdItem.GestaoFaturacao), SqlServerDialect.Provider);

				initialized = true;
			}
		}
	}
}
