// Stand-in for ServiceStack.OrmLite (+ the ServiceStack.DataAnnotations attributes): the members the program
// calls, over SQLite (Microsoft.Data.Sqlite). The SQL Server dialect is accepted and ignored. Not the real library.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Data.Sqlite;
using ServiceStack.DataAnnotations;

namespace ServiceStack.DataAnnotations
{
    /// <summary>
    /// Nome da tabela do modelo.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AliasAttribute : Attribute
    {
        public AliasAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>
    /// Valor por omissão da coluna.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DefaultAttribute : Attribute
    {
        public DefaultAttribute(Type defaultType, string defaultValue)
        {
            DefaultType = defaultType;
            DefaultValue = defaultValue;
        }

        public Type DefaultType { get; set; }
        public string DefaultValue { get; set; }
    }
}

namespace ServiceStack.OrmLite
{
    /// <summary>
    /// Esquema SQL Server; ignorado em SQLite.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SchemaAttribute : Attribute
    {
        public SchemaAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public interface IOrmLiteDialectProvider
    {
    }

    public static class SqlServerDialect
    {
        public static IOrmLiteDialectProvider Provider { get; } = new SqlServerDialectProvider();

        private class SqlServerDialectProvider : IOrmLiteDialectProvider
        {
        }
    }

    /// <summary>
    /// Abre ligações SQLite com a connection string dada ("Data Source=...").
    /// </summary>
    public class OrmLiteConnectionFactory
    {
        private readonly string ConnectionString;

        public OrmLiteConnectionFactory(string connectionString, IOrmLiteDialectProvider dialectProvider)
        {
            ConnectionString = connectionString;
        }

        public IDbConnection Open()
        {
            var ligacao = new OrmLiteSqliteConnection(ConnectionString);
            ligacao.Open();
            return ligacao;
        }
    }

    /// <summary>
    /// Ligação SQLite cujos comandos respondem a "exec sp_columns @table_name" (usado por OrmLiteSchemaApi)
    /// com as colunas da tabela.
    /// </summary>
    internal class OrmLiteSqliteConnection : SqliteConnection
    {
        public OrmLiteSqliteConnection(string connectionString)
            : base(connectionString)
        {
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OrmLiteSqliteCommand { Connection = this };
        }
    }

    internal class OrmLiteSqliteCommand : SqliteCommand
    {
        public override string CommandText
        {
            get { return base.CommandText; }
            set
            {
                // Only this exact command text is rewritten, and the result holds just a
                // COLUMN_NAME column; SQL Server's sp_columns also returns the table name, data
                // type, nullability and more for each column.
                base.CommandText = value == "exec sp_columns @table_name"
                    ? "SELECT name AS COLUMN_NAME FROM pragma_table_info(@table_name)"
                    : value;
            }
        }
    }

    public class FieldDefinition
    {
        public string FieldName { get; set; }
        public Type FieldType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool AutoIncrement { get; set; }
        public string DefaultValue { get; set; }
        internal PropertyInfo Propriedade { get; set; }
    }

    public class ModelDefinition
    {
        /// <summary>
        /// Nome da tabela: [Alias] ou o nome da classe.
        /// </summary>
        public string ModelName { get; set; }
        public List<FieldDefinition> FieldDefinitions { get; set; }

        internal FieldDefinition PrimaryKey
        {
            // With no [PrimaryKey] the first mapped property becomes the key, even when a later
            // one is named Id; real OrmLite takes a property named Id as the key by convention.
            get { return FieldDefinitions.FirstOrDefault(f => f.IsPrimaryKey) ?? FieldDefinitions.First(); }
        }

        internal static ModelDefinition Para(Type tipo)
        {
            var alias = tipo.GetCustomAttribute<AliasAttribute>();
            return new ModelDefinition
            {
                ModelName = alias != null ? alias.Name : tipo.Name,
                FieldDefinitions = tipo.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && TipoSimples(p.PropertyType))
                    .Select(p => new FieldDefinition
                    {
                        FieldName = p.Name,
                        FieldType = p.PropertyType,
                        IsPrimaryKey = p.IsDefined(typeof(PrimaryKeyAttribute)),
                        AutoIncrement = p.IsDefined(typeof(AutoIncrementAttribute)),
                        DefaultValue = ValorPorOmissao(p.GetCustomAttribute<DefaultAttribute>()),
                        Propriedade = p
                    })
                    .ToList()
            };
        }

        private static bool TipoSimples(Type tipo)
        {
            var t = Nullable.GetUnderlyingType(tipo) ?? tipo;
            // Properties of other types, such as Guid, float or nested objects, are left out of
            // the table entirely, whereas real OrmLite maps Guid and float columns and stores
            // complex types as serialized text.
            return t.IsEnum || t == typeof(string) || t == typeof(int) || t == typeof(long) || t == typeof(double)
                || t == typeof(decimal) || t == typeof(bool) || t == typeof(DateTime);
        }

        private static string ValorPorOmissao(DefaultAttribute def)
        {
            if (def == null)
                return null;
            return def.DefaultType == typeof(string) ? "'" + def.DefaultValue.Replace("'", "''") + "'" : def.DefaultValue;
        }
    }

    public static class ModelDefinition<T>
    {
        public static ModelDefinition Definition { get; } = ModelDefinition.Para(typeof(T));
    }

    /// <summary>
    /// Operações OrmLite sobre a ligação. Datas gravam-se em texto ISO ("o"), decimais em texto invariante,
    /// booleanos como 0/1 e enumerados como inteiros, para se lerem exatamente como foram gravados.
    /// </summary>
    public static class OrmLiteExtensions
    {
        public static List<T> Select<T>(this IDbConnection dbConn)
        {
            var def = ModelDefinition<T>.Definition;
            var lista = new List<T>();
            using (var cmd = Comando(dbConn, string.Format("SELECT * FROM \"{0}\"", def.ModelName)))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var item = Activator.CreateInstance<T>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var campo = def.FieldDefinitions.FirstOrDefault(f => string.Equals(f.FieldName, reader.GetName(i), StringComparison.OrdinalIgnoreCase));
                        if (campo != null)
                            campo.Propriedade.SetValue(item, LerValor(reader.GetValue(i), campo.FieldType));
                    }
                    lista.Add(item);
                }
            }
            return lista;
        }

        public static List<T> Select<T>(this IDbConnection dbConn, Expression<Func<T, bool>> predicate)
        {
            // Every row is read, and the compiled predicate then runs in memory; real OrmLite
            // turns the expression into a SQL WHERE clause.
            return dbConn.Select<T>().Where(predicate.Compile()).ToList();
        }

        public static void DeleteById<T>(this IDbConnection dbConn, object id)
        {
            var def = ModelDefinition<T>.Definition;
            using (var cmd = Comando(dbConn, string.Format("DELETE FROM \"{0}\" WHERE \"{1}\" = @id", def.ModelName, def.PrimaryKey.FieldName)))
            {
                Parametro(cmd, "@id", id);
                cmd.ExecuteNonQuery();
            }
        }

        public static void DeleteAll<T>(this IDbConnection dbConn)
        {
            using (var cmd = Comando(dbConn, string.Format("DELETE FROM \"{0}\"", ModelDefinition<T>.Definition.ModelName)))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public static void CreateTableIfNotExists<T>(this IDbConnection dbConn)
        {
            var def = ModelDefinition<T>.Definition;
            var colunas = def.FieldDefinitions.Select(DefinicaoColuna);
            using (var cmd = Comando(dbConn, string.Format("CREATE TABLE IF NOT EXISTS \"{0}\" ({1})", def.ModelName, string.Join(", ", colunas))))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public static void AddColumn(this IDbConnection dbConn, Type modelType, FieldDefinition fieldDef)
        {
            var sql = string.Format("ALTER TABLE \"{0}\" ADD COLUMN {1}", ModelDefinition.Para(modelType).ModelName, DefinicaoColuna(fieldDef));
            using (var cmd = Comando(dbConn, sql))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Insere todas as colunas menos a autoincrementada; devolve o novo id quando selectIdentity.
        /// </summary>
        public static long Insert<T>(this IDbConnection dbConn, T obj, bool selectIdentity)
        {
            var def = ModelDefinition<T>.Definition;
            var campos = def.FieldDefinitions.Where(f => !f.AutoIncrement).ToList();
            var sql = string.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2}); SELECT last_insert_rowid();", def.ModelName,
                string.Join(", ", campos.Select(f => "\"" + f.FieldName + "\"")),
                string.Join(", ", campos.Select(f => "@" + f.FieldName)));
            using (var cmd = Comando(dbConn, sql))
            {
                foreach (var campo in campos)
                    Parametro(cmd, "@" + campo.FieldName, campo.Propriedade.GetValue(obj));
                var id = Convert.ToInt64(cmd.ExecuteScalar());
                return selectIdentity ? id : 0;
            }
        }

        /// <summary>
        /// Atualiza todas as colunas da linha com a mesma chave primária.
        /// </summary>
        public static void Update<T>(this IDbConnection dbConn, T obj)
        {
            // Nothing is returned here, while real OrmLite's Update returns the number of rows it
            // changed.
            var def = ModelDefinition<T>.Definition;
            var chave = def.PrimaryKey;
            var campos = def.FieldDefinitions.Where(f => f != chave).ToList();
            var sql = string.Format("UPDATE \"{0}\" SET {1} WHERE \"{2}\" = @{2}", def.ModelName,
                string.Join(", ", campos.Select(f => "\"" + f.FieldName + "\" = @" + f.FieldName)), chave.FieldName);
            using (var cmd = Comando(dbConn, sql))
            {
                foreach (var campo in def.FieldDefinitions)
                    Parametro(cmd, "@" + campo.FieldName, campo.Propriedade.GetValue(obj));
                cmd.ExecuteNonQuery();
            }
        }

        private static IDbCommand Comando(IDbConnection dbConn, string sql)
        {
            var cmd = dbConn.CreateCommand();
            cmd.CommandText = sql;
            return cmd;
        }

        private static void Parametro(IDbCommand cmd, string nome, object valor)
        {
            var p = cmd.CreateParameter();
            p.ParameterName = nome;
            p.Value = GravarValor(valor);
            cmd.Parameters.Add(p);
        }

        private static string DefinicaoColuna(FieldDefinition campo)
        {
            // A [PrimaryKey] column becomes INTEGER PRIMARY KEY AUTOINCREMENT even without
            // [AutoIncrement] or when its property is a string; real OrmLite autoincrements only
            // [AutoIncrement] columns and keeps the key's own type.
            if (campo.IsPrimaryKey || campo.AutoIncrement)
                return "\"" + campo.FieldName + "\" INTEGER PRIMARY KEY AUTOINCREMENT";

            var t = Nullable.GetUnderlyingType(campo.FieldType) ?? campo.FieldType;
            var tipo = t == typeof(string) || t == typeof(DateTime) || t == typeof(decimal) ? "TEXT"
                : t == typeof(double) ? "REAL"
                : "INTEGER";
            return "\"" + campo.FieldName + "\" " + tipo + (campo.DefaultValue != null ? " DEFAULT " + campo.DefaultValue : "");
        }

        private static object GravarValor(object valor)
        {
            if (valor == null)
                return DBNull.Value;
            if (valor is DateTime)
                return ((DateTime)valor).ToString("o", CultureInfo.InvariantCulture);
            if (valor is decimal)
                return ((decimal)valor).ToString(CultureInfo.InvariantCulture);
            if (valor is bool)
                return (bool)valor ? 1 : 0;
            // Enums are stored as integers; real OrmLite stores them by name unless they are
            // marked [Flags] or [EnumAsInt].
            if (valor is Enum)
                return Convert.ToInt64(valor);
            return valor;
        }

        private static object LerValor(object valor, Type tipo)
        {
            if (valor == null || valor is DBNull)
                return null;
            var t = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (t.IsEnum)
                return Enum.ToObject(t, Convert.ToInt64(valor));
            if (t == typeof(DateTime) && valor is string)
                return DateTime.Parse((string)valor, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return Convert.ChangeType(valor, t, CultureInfo.InvariantCulture);
        }
    }
}
