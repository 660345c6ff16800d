// Stand-in for the maker's table catalog (outside code that can't be had), written from its
// callers: the tables a settings file must hold, made in a new file and added to an old one.
using System.Collections.Generic;
using System.Globalization;

namespace SketchmanStudio
{
    public class DatabaseSchema
    {
        public enum ColumnType
        {
            Identity,
            Text,
            Integer,
            SmallInteger,
            BigInteger,
            Real,
        }

        public class ColumnDefinition
        {
            public string itemName { get; set; }
            public ColumnType itemType { get; set; }
            public bool isPrimaryKey { get; set; }
            public bool isAutoIncrement { get; set; }
            public string defaultValue { get; set; }
        }

        public class TableDefinition
        {
            public string tableName { get; set; }
            public List<ColumnDefinition> items { get; set; } = new List<ColumnDefinition>();
        }

        public List<TableDefinition> tables { get; set; } = new List<TableDefinition>();

        /// <summary>
        /// Creates every table of the catalog in a new file.
        /// </summary>
        public void CreateTables(Database db)
        {
            foreach (TableDefinition table in tables) CreateTable(db, table);
        }

        /// <summary>
        /// Gives an existing file the tables and columns of the catalog that it lacks; rows stay.
        /// </summary>
        public void UpdateTables(Database db)
        {
            foreach (TableDefinition table in tables)
            {
                var columns = db.Query("SELECT name FROM pragma_table_info($table)", new Dictionary<string, object> { { "$table", table.tableName } });
                if (columns == null || columns.Rows.Count == 0)
                {
                    CreateTable(db, table);
                    continue;
                }
                var existing = new HashSet<string>();
                for (int row = 0; row < columns.Rows.Count; row++) existing.Add(Database.GetString(columns, row, 0));
                foreach (ColumnDefinition column in table.items)
                    if (!existing.Contains(column.itemName))
                        db.Run("ALTER TABLE " + Database.QuoteName(table.tableName) + " ADD COLUMN " + ColumnSql(column), null);
            }
        }

        private static void CreateTable(Database db, TableDefinition table)
        {
            var columns = new List<string>();
            foreach (ColumnDefinition column in table.items) columns.Add(ColumnSql(column));
            db.Run("CREATE TABLE IF NOT EXISTS " + Database.QuoteName(table.tableName) + " (" + string.Join(", ", columns) + ")", null);
        }

        /// <summary>
        /// SQLite takes no parameters in table definitions, so a default is written as a number
        /// or as a quoted text literal.
        /// </summary>
        private static string ColumnSql(ColumnDefinition column)
        {
            string sql = Database.QuoteName(column.itemName) + " " + TypeSql(column.itemType);
            if (column.isPrimaryKey) sql += " PRIMARY KEY";
            if (column.isPrimaryKey && column.isAutoIncrement) sql += " AUTOINCREMENT";
            if (column.defaultValue != null)
            {
                bool isNumber = double.TryParse(column.defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
                sql += " DEFAULT " + (isNumber ? column.defaultValue : "'" + column.defaultValue.Replace("'", "''") + "'");
            }
            return sql;
        }

        private static string TypeSql(ColumnType type)
        {
            switch (type)
            {
                case ColumnType.Identity: return "INTEGER";
                case ColumnType.Integer: return "INTEGER";
                case ColumnType.SmallInteger: return "SMALLINT";
                case ColumnType.BigInteger: return "BIGINT";
                case ColumnType.Real: return "REAL";
                default: return "TEXT";
            }
        }
    }
}
