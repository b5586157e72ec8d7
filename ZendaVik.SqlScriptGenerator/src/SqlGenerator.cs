/*
 * Writes a T-SQL data script: a USE line, then for each table an optional DELETE and one statement
 * per row. Generate opens one connection for the whole run. For each table, GenerateTable reads
 * the primary key through GetPrimaryKey, then reads every row with SELECT * and builds its
 * statement. Identifiers go through Name and values through Literal. Script is set only when every
 * table succeeds, so call Generate before reading it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace ZendaVik.SqlScriptGenerator
{
    /// <summary>
    /// Scripts the rows of the options' tables, in order, as statements of the options' query type.
    /// </summary>
    public class SqlGenerator
    {
        private string connectionString;
        private string database;
        private SqlGeneratorOptions options;
        /// <summary>
        /// Null until Generate succeeds; a failed Generate leaves it as it was.
        /// </summary>
        private string script;

        public string Script
        {
            get { return script; }
        }

        public SqlGenerator(string connectionString, string database, SqlGeneratorOptions options)
        {
            this.connectionString = connectionString;
            this.database = database;
            this.options = options;
        }

        public void Generate()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("USE " + Name(database));
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // Tables must not be null; they are scripted in array order, and a name given
                // twice is scripted twice.
                foreach (string table in options.Tables)
                {
                    GenerateTable(connection, table, builder);
                }
            }
            script = builder.ToString();
        }

        private void GenerateTable(SqlConnection connection, string table, StringBuilder builder)
        {
            List<string> keys = GetPrimaryKey(connection, table);
            // This throw aborts Generate, so the text already built for earlier tables is dropped
            // as well.
            if (keys.Count == 0 && options.QueryType != TypeOfQuery.InsertOnly)
                throw new Exception("The table " + table + " has no primary key, which " + options.QueryType + " needs.");
            // Written before the rows, so running the script first empties the table; with
            // InsertOnly the table then holds exactly the scripted rows.
            if (options.GenerateDeleteStatement)
                builder.AppendLine("DELETE FROM " + Name(table));

            SqlCommand command = new SqlCommand("SELECT * FROM " + Name(table), connection);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    List<string> columns = new List<string>();
                    List<string> values = new List<string>();
                    List<string> sets = new List<string>();
                    List<string> conditions = new List<string>();
                    // Each column goes to conditions if its exact name is in the key, else to
                    // sets. For a table keyed on Id and the row (1, O'Brien), conditions holds
                    // [Id] = 1 and sets holds [Name] = N'O''Brien'.
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string value = Literal(reader.GetValue(i));
                        columns.Add(Name(reader.GetName(i)));
                        values.Add(value);
                        (keys.Contains(reader.GetName(i)) ? conditions : sets).Add(Name(reader.GetName(i)) + " = " + value);
                    }
                    string insert = "INSERT INTO " + Name(table) + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
                    string where = " WHERE " + string.Join(" AND ", conditions);
                    string update = "UPDATE " + Name(table) + " SET " + string.Join(", ", sets) + where;
                    string exists = "EXISTS (SELECT * FROM " + Name(table) + where + ")";
                    // With InsertOrUpdate that row gives IF EXISTS (SELECT * FROM [Customers]
                    // WHERE [Id] = 1) UPDATE [Customers] SET [Name] = N'O''Brien' WHERE [Id] = 1
                    // ELSE INSERT INTO ...; any other query type gets the UPDATE alone.
                    if (options.QueryType == TypeOfQuery.InsertOnly)
                        builder.AppendLine(insert);
                    else if (options.QueryType == TypeOfQuery.InsertOnlyNewRecords)
                        builder.AppendLine("IF NOT " + exists + " " + insert);
                    else if (options.QueryType == TypeOfQuery.InsertOrUpdate)
                        builder.AppendLine("IF " + exists + " " + update + " ELSE " + insert);
                    else
                        builder.AppendLine(update);
                }
            }
        }

        private static List<string> GetPrimaryKey(SqlConnection connection, string table)
        {
            // Key columns come in key order, and tables are matched by name only, not by schema.
            SqlCommand command = new SqlCommand(@"SELECT k.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS c
JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_NAME = c.CONSTRAINT_NAME AND k.TABLE_NAME = c.TABLE_NAME
WHERE c.CONSTRAINT_TYPE = 'PRIMARY KEY' AND c.TABLE_NAME = @table ORDER BY k.ORDINAL_POSITION", connection);
            command.Parameters.AddWithValue("@table", table);
            List<string> keys = new List<string>();
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    keys.Add(reader.GetString(0));
            }
            return keys;
        }

        private static string Name(string name)
        {
            // Closing brackets are doubled, so a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// The value as a T-SQL literal that SQL Server reads back as the same value.
        /// </summary>
        private static string Literal(object value)
        {
            if (value == DBNull.Value)
                return "NULL";
            if (value is string)
                return "N'" + ((string)value).Replace("'", "''") + "'";
            // Bytes become hex, so {0x01, 0xAB} gives 0x01AB.
            if (value is byte[])
                return "0x" + BitConverter.ToString((byte[])value).Replace("-", "");
            if (value is bool)
                return (bool)value ? "1" : "0";
            // The ISO 8601 form with a T reads the same under any language or date format setting,
            // and digits past the milliseconds are cut off.
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            // R gives text that parses back to the same double, with a period as the decimal
            // point.
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is Guid || value is TimeSpan)
                return "'" + Convert.ToString(value, CultureInfo.InvariantCulture) + "'";
            // Other numbers use the invariant culture, so 1.5m gives 1.5 and not 1,5.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
