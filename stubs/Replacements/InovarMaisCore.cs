// Stand-in for the maker's core library (InovarMais.Core): the SQL helper, BdItem and the DataRow/DataTable
// helpers the program calls. SQL runs as written on SQLite (Microsoft.Data.Sqlite). Not the real library.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using InovarMais.Core.Shared;
using Microsoft.Data.Sqlite;

namespace InovarMais.Core.Shared
{
    /// <summary>
    /// Bases de dados com connection string registada.
    /// </summary>
    public enum BdItem
    {
        Principal,
        GestaoFaturacao,
        FaturacaoDB
    }
}

namespace InovarMais.Core
{
    /// <summary>
    /// Consultas SQL sobre SQLite e registo das connection strings por BdItem.
    /// </summary>
    public static class SQL
    {
        private static readonly ConcurrentDictionary<BdItem, string> Ligacoes = new ConcurrentDictionary<BdItem, string>();

        public static void SetConnectionString(BdItem item, string cnn)
        {
            Ligacoes[item] = cnn;
        }

        /// <summary>
        /// null quando o item nunca foi registado.
        /// </summary>
        public static string GetConnectionString(BdItem item)
        {
            string cnn;
            return Ligacoes.TryGetValue(item, out cnn) ? cnn : null;
        }

        public static DataTable Q(BdItem item, string sql)
        {
            return Q(GetConnectionString(item), sql);
        }

        /// <summary>
        /// Executa o SQL tal como vem e devolve as linhas; as colunas ficam do tipo object com o valor lido
        /// (inteiros como long, DBNull nos nulos).
        /// </summary>
        public static DataTable Q(string connectionString, string sql)
        {
            var tabela = new DataTable();
            using (var ligacao = new SqliteConnection(connectionString))
            {
                ligacao.Open();
                var cmd = ligacao.CreateCommand();
                cmd.CommandText = sql;
                using (var reader = cmd.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        tabela.Columns.Add(reader.GetName(i), typeof(object));

                    var valores = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(valores);
                        tabela.Rows.Add(valores);
                    }
                }
            }
            return tabela;
        }
    }
}

namespace InovarMais.Core.Extensions.Data
{
    public static class DataRows
    {
        public static T Try<T>(this DataRow row, string column)
        {
            return Try(row, column, default(T));
        }

        /// <summary>
        /// Valor da coluna convertido para T; defaultValue quando a coluna não existe ou é nula.
        /// </summary>
        public static T Try<T>(this DataRow row, string column, T defaultValue)
        {
            if (!row.Table.Columns.Contains(column) || row[column] is DBNull)
                return defaultValue;
            return (T)Converte(row[column], typeof(T));
        }

        internal static object Converte(object valor, Type tipo)
        {
            return Convert.ChangeType(valor, Nullable.GetUnderlyingType(tipo) ?? tipo, CultureInfo.InvariantCulture);
        }
    }

    public static class DataTables
    {
        /// <summary>
        /// Um objeto por linha; cada coluna preenche a propriedade com o mesmo nome.
        /// </summary>
        public static List<T> ToTypedList<T>(this DataTable table) where T : new()
        {
            var lista = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (DataColumn coluna in table.Columns)
                {
                    PropertyInfo p = typeof(T).GetProperty(coluna.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (p != null && p.CanWrite && !(row[coluna] is DBNull))
                        p.SetValue(item, DataRows.Converte(row[coluna], p.PropertyType));
                }
                lista.Add(item);
            }
            return lista;
        }

        /// <summary>
        /// Valores inteiros distintos da coluna (nulos contam como 0).
        /// </summary>
        public static IEnumerable<int> Distinct(this DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(row => row.Try<int>(column)).Distinct();
        }
    }
}
