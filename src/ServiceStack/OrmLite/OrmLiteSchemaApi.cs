/*
 * Extension methods on IDbConnection that read a table's columns through SQL Server's sp_columns
 * procedure and add a column for a model type only when it is absent. Each check queries the
 * database afresh, and nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ServiceStack.OrmLite;

namespace ServiceStack.OrmLite
{
    public static class OrmLiteSchemaApi
    {
        [Obsolete]
        public static List<string> GetColumnNames(this IDbConnection db, string tableName)
        {
            var columns = new List<string>();
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = "exec sp_columns @table_name";
                var param = cmd.CreateParameter();
                param.ParameterName = "@table_name";
                // The table name is bound as a parameter, and a null name is sent as DBNull.
                param.Value = (object)tableName ?? DBNull.Value;
                cmd.Parameters.Add(param);
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Each result row describes one column, whose name is read from COLUMN_NAME.
                    var ordinal = reader.GetOrdinal("COLUMN_NAME");
                    columns.Add(reader.GetString(ordinal));
                }
                reader.Close();
            }
            return columns;
        }


        [Obsolete]
        public static bool TableHasColumn(this IDbConnection db, string tableName, string columnName)
        {
            var columns = db.GetColumnNames(tableName);
            // List.Contains is an ordinal, case-sensitive match, so "Id" does not match "ID".
            return columns.Contains(columnName);
        }

        [Obsolete]
        public static void AddColumnIfNotExists<T>(this IDbConnection db, FieldDefinition fd)
        {
            // The table name comes from OrmLite's model definition of T. The column is added
            // through AddColumn only when the lookup does not find it.
            var tableName = ModelDefinition<T>.Definition.ModelName;
            if (!db.TableHasColumn(tableName, fd.FieldName))
                db.AddColumn(typeof(T), fd);
        }


        [Obsolete]
        public static bool ColumnExists<T>(this IDbConnection db, string fd)
        {
            var tableName = ModelDefinition<T>.Definition.ModelName;
            return db.TableHasColumn(tableName, fd);
        }



    }
}
