// Stand-in for the maker's database helper (outside code that can't be had), written from its
// callers: one SQLite file through Microsoft.Data.Sqlite, queries as text, rows as a DataTable.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SketchmanStudio
{
    public class Database
    {
        internal SqliteConnection connection;

        public void Open(string path)
        {
            if (connection != null) connection.Dispose();
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
        }

        /// <summary>
        /// Runs a statement; false when it fails or no file is open.
        /// </summary>
        public bool Execute(string sql)
        {
            return Run(sql, null);
        }

        /// <summary>
        /// The rows of a query, or null when it fails or no file is open.
        /// </summary>
        public DataTable Select(string sql)
        {
            return Query(sql, null);
        }

        /// <summary>
        /// The highest row id of the table, 0 when it has no rows or can't be read.
        /// </summary>
        public int GetLastId(string table)
        {
            DataTable result = Select("SELECT MAX(rowid) FROM " + QuoteName(table));
            if (result == null || result.Rows.Count == 0) return 0;
            return GetInt(result, 0, 0);
        }

        internal bool Run(string sql, IDictionary<string, object> parameters)
        {
            try
            {
                using (SqliteCommand command = CreateCommand(sql, parameters))
                {
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal DataTable Query(string sql, IDictionary<string, object> parameters)
        {
            try
            {
                using (SqliteCommand command = CreateCommand(sql, parameters))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    DataTable table = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i), typeof(object));
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    return table;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private SqliteCommand CreateCommand(string sql, IDictionary<string, object> parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
                foreach (var parameter in parameters) command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// An identifier in double quotes, with any quote inside it doubled.
        /// </summary>
        internal static string QuoteName(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static object Value(DataTable table, int row, int column)
        {
            object value = table.Rows[row][column];
            return value == DBNull.Value ? null : value;
        }

        public static int GetInt(DataTable table, int row, int column)
        {
            object value = Value(table, row, column);
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static long GetLong(DataTable table, int row, int column)
        {
            object value = Value(table, row, column);
            return value == null ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(DataTable table, int row, int column)
        {
            object value = Value(table, row, column);
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static double GetDouble(DataTable table, int row, int column)
        {
            object value = Value(table, row, column);
            return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(DataTable table, int row, int column)
        {
            return (float)GetDouble(table, row, column);
        }

        public static bool GetBool(DataTable table, int row, int column)
        {
            return GetLong(table, row, column) != 0;
        }

        /// <summary>
        /// A colour stored as text: an ARGB number, #AARRGGBB or #RRGGBB, or a colour name.
        /// </summary>
        public static Color GetColor(DataTable table, int row, int column)
        {
            string text = GetString(table, row, column).Trim();
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int argb)) return Color.FromArgb(argb);
            if (text.StartsWith("#") && int.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                return text.Length == 7 ? Color.FromArgb(255, Color.FromArgb(argb)) : Color.FromArgb(argb);
            return Color.FromName(text);
        }
    }
}
