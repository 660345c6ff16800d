/*
 * Checks that saving the settings file into a new file creates every catalog table, with its
 * columns in catalog order. It also checks that a later save into the same file adds a column that
 * was appended to the catalog, and that the rows already there are kept. The catalog is reset and
 * reseeded first because ProjectRepository.Catalog is static.
 */
using SketchmanStudio;
using UsabilityStudio;
using Xunit;

/// <summary>
/// The settings database as the program's start makes it: SeedDefaultCatalog, then
/// SaveSettingsFile.
/// </summary>
public class SettingsDatabaseTests
{
    /// <summary>
    /// The file is deleted before and after the test, so each run starts without one.
    /// </summary>
    private static string SettingsFile => AppFolders.GetDataPath(StringTable.__ds("M9zx1AhvHh/aqy0pyo+uw/K/JURapFTw")) + StringTable.__ds("svEgoEGWDEoplWra0IyrH2tth4MGLk+c");

    private static List<string> Columns(Database db, string table)
    {
        // LIMIT 0 returns no rows but still gives the table's columns, in their order.
        var rows = db.Select("SELECT * FROM " + "\"" + table + "\"" + " LIMIT 0");
        return rows.Columns.Cast<System.Data.DataColumn>().Select(x => x.ColumnName).ToList();
    }

    [Fact]
    public void NewFileGetsTheCatalogAndAnOldOneItsNewColumn()
    {
        File.Delete(SettingsFile);
        ProjectRepository.Catalog = new DatabaseSchema();
        ProjectRepository.SeedDefaultCatalog();
        ProjectRepository.SaveSettingsFile(new Database());

        var check = new Database();
        check.Open(SettingsFile);
        var tables = check.Select("SELECT name FROM sqlite_master WHERE type = 'table' AND name <> 'sqlite_sequence'");
        Assert.Equal(ProjectRepository.Catalog.tables.Select(x => x.tableName).OrderBy(x => x),
            tables.Rows.Cast<System.Data.DataRow>().Select(x => (string)x[0]).OrderBy(x => x));
        // The seeded catalog is expected to hold four tables; sqlite_sequence, which SQLite adds
        // for AUTOINCREMENT columns, is left out of the count.
        Assert.Equal(4, tables.Rows.Count);
        foreach (var table in ProjectRepository.Catalog.tables)
            Assert.Equal(table.items.Select(x => x.itemName), Columns(check, table.tableName));

        var first = ProjectRepository.Catalog.tables[0];
        // One row is inserted with default values before the column is added, so the test can see
        // an existing row get the new column.
        Assert.True(check.Execute("INSERT INTO \"" + first.tableName + "\" DEFAULT VALUES"));
        // The apostrophe checks that ColumnSql writes the default as a quoted literal with the
        // quote doubled.
        first.items.Add(new DatabaseSchema.ColumnDefinition { itemName = "added", itemType = DatabaseSchema.ColumnType.Text, defaultValue = "it's new" });
        ProjectRepository.SaveSettingsFile(new Database());

        Assert.Equal(first.items.Select(x => x.itemName), Columns(check, first.tableName));
        var rows = check.Select("SELECT \"added\" FROM \"" + first.tableName + "\"");
        Assert.Equal(1, rows.Rows.Count);
        // The old row reads the default, because SQLite gives an added column's default to rows
        // already present.
        Assert.Equal("it's new", Database.GetString(rows, 0, 0));
        Assert.Equal(1, check.GetLastId(first.tableName));
        File.Delete(SettingsFile);
    }
}
