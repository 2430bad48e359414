// Stand-in for SisoDb (document store on SQL Server): the session members the program calls, over SQLite.
// One table per entity type (Id + the entity as JSON). Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace SisoDb
{
    public interface ISisoDatabase
    {
        ISisoDatabaseMaintenance Maintenance { get; }
        ISession BeginSession();
    }

    public interface ISisoDatabaseMaintenance
    {
        void RegenerateQueryIndexesFor<T>() where T : class;
    }

    public interface ISession : IDisposable
    {
        ISisoDatabase Db { get; }
        ISisoQueryable<T> Query<T>() where T : class;
        T GetById<T>(object id) where T : class;
        bool Exists<T>(object id) where T : class;
        void Insert<T>(T item) where T : class;
        void Update<T>(T item) where T : class;
        void DeleteById<T>(object id) where T : class;
        void Clear<T>() where T : class;
    }

    public interface ISisoQueryable<T> where T : class
    {
        ISisoQueryable<T> Where(Expression<Func<T, bool>> expression);
        List<T> ToList();
        T FirstOrDefault();
        int Count();
    }

    public static class SisoDbSqliteExtensions
    {
        /// <summary>
        /// Base de dados de documentos sobre o ficheiro SQLite indicado ("Data Source=...").
        /// </summary>
        public static ISisoDatabase CreateSqliteDb(this string connectionString)
        {
            return new SqliteSisoDatabase(connectionString);
        }
    }

    internal class SqliteSisoDatabase : ISisoDatabase, ISisoDatabaseMaintenance
    {
        private readonly string ConnectionString;

        public SqliteSisoDatabase(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public ISisoDatabaseMaintenance Maintenance
        {
            get { return this; }
        }

        public ISession BeginSession()
        {
            return new SqliteSession(this, ConnectionString);
        }

        /// <summary>
        /// Os documentos são filtrados em memória: não há índices a regenerar.
        /// </summary>
        public void RegenerateQueryIndexesFor<T>() where T : class
        {
        }
    }

    /// <summary>
    /// Cada operação é gravada logo; a ligação fecha com o Dispose.
    /// </summary>
    internal class SqliteSession : ISession
    {
        /// <summary>
        /// Statements run on this open connection without a transaction, so a session's earlier
        /// writes stay in place when a later one fails; a SisoDb session works as one transaction
        /// that is committed when it is disposed.
        /// </summary>
        private readonly SqliteConnection Ligacao;

        public SqliteSession(ISisoDatabase db, string connectionString)
        {
            Db = db;
            Ligacao = new SqliteConnection(connectionString);
            Ligacao.Open();
        }

        public ISisoDatabase Db { get; private set; }

        public ISisoQueryable<T> Query<T>() where T : class
        {
            return new SqliteQueryable<T>(this, new List<Func<T, bool>>());
        }

        public T GetById<T>(object id) where T : class
        {
            var json = Executa<T>("SELECT Json FROM \"{0}\" WHERE Id = @Id", id).ExecuteScalar() as string;
            return json == null ? null : JsonConvert.DeserializeObject<T>(json);
        }

        public bool Exists<T>(object id) where T : class
        {
            return Convert.ToInt64(Executa<T>("SELECT COUNT(*) FROM \"{0}\" WHERE Id = @Id", id).ExecuteScalar()) > 0;
        }

        /// <summary>
        /// Com Id 0 o SQLite atribui um id nunca usado (AUTOINCREMENT: um id apagado não volta), que é posto no objeto antes de gravar o JSON.
        /// </summary>
        public void Insert<T>(T item) where T : class
        {
            var propId = typeof(T).GetProperty("Id");
            var id = Convert.ToInt64(propId.GetValue(item));
            if (id == 0)
            {
                id = (long)Executa<T>("INSERT INTO \"{0}\" (Id, Json) VALUES (NULL, ''); SELECT last_insert_rowid();", null).ExecuteScalar();
                propId.SetValue(item, Convert.ChangeType(id, propId.PropertyType));
                Update(item);
            }
            else
            {
                var cmd = Executa<T>("INSERT INTO \"{0}\" (Id, Json) VALUES (@Id, @Json)", id);
                cmd.Parameters.AddWithValue("@Json", JsonConvert.SerializeObject(item));
                cmd.ExecuteNonQuery();
            }
        }

        public void Update<T>(T item) where T : class
        {
            var cmd = Executa<T>("UPDATE \"{0}\" SET Json = @Json WHERE Id = @Id", typeof(T).GetProperty("Id").GetValue(item));
            cmd.Parameters.AddWithValue("@Json", JsonConvert.SerializeObject(item));
            cmd.ExecuteNonQuery();
        }

        public void DeleteById<T>(object id) where T : class
        {
            Executa<T>("DELETE FROM \"{0}\" WHERE Id = @Id", id).ExecuteNonQuery();
        }

        public void Clear<T>() where T : class
        {
            Executa<T>("DELETE FROM \"{0}\"", null).ExecuteNonQuery();
        }

        internal List<T> Todos<T>() where T : class
        {
            var lista = new List<T>();
            using (var reader = Executa<T>("SELECT Json FROM \"{0}\" ORDER BY Id", null).ExecuteReader())
            {
                while (reader.Read())
                    lista.Add(JsonConvert.DeserializeObject<T>(reader.GetString(0)));
            }
            return lista;
        }

        /// <summary>
        /// Comando sobre a tabela do tipo (criada se faltar), com @Id quando é dado um id.
        /// </summary>
        private SqliteCommand Executa<T>(string sql, object id)
        {
            var tabela = typeof(T).Name;
            var criar = Ligacao.CreateCommand();
            criar.CommandText = string.Format("CREATE TABLE IF NOT EXISTS \"{0}\" (Id INTEGER PRIMARY KEY AUTOINCREMENT, Json TEXT)", tabela);
            criar.ExecuteNonQuery();

            var cmd = Ligacao.CreateCommand();
            cmd.CommandText = string.Format(sql, tabela);
            if (id != null)
                cmd.Parameters.AddWithValue("@Id", id);
            return cmd;
        }

        public void Dispose()
        {
            Ligacao.Dispose();
        }
    }

    internal class SqliteQueryable<T> : ISisoQueryable<T> where T : class
    {
        private readonly SqliteSession Sessao;
        private readonly List<Func<T, bool>> Filtros;

        public SqliteQueryable(SqliteSession sessao, List<Func<T, bool>> filtros)
        {
            Sessao = sessao;
            Filtros = filtros;
        }

        public ISisoQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            return new SqliteQueryable<T>(Sessao, Filtros.Concat(new[] { expression.Compile() }).ToList());
        }

        public List<T> ToList()
        {
            // Each call reads and deserializes every document of the type before it applies the
            // filters, so Count and FirstOrDefault also cost a full read; SisoDb runs its queries
            // as SQL.
            return Sessao.Todos<T>().Where(x => Filtros.All(f => f(x))).ToList();
        }

        public T FirstOrDefault()
        {
            return ToList().FirstOrDefault();
        }

        public int Count()
        {
            return ToList().Count;
        }
    }
}
