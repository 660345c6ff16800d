/*
 * Checks that UserPreferences saves its font size to a file under the data folder and that a fresh
 * instance reads the value back. It also checks that a missing file, or one that can't be parsed,
 * leaves the default of 14.
 */
using SketchmanStudio;
using TaskController.Data_Classes;
using Xunit;

public class TaskControllerTests
{
    private static string PreferencesFile => AppFolders.GetDataPath(StringTable.__ds("M9zx1AhvHh/aqy0pyo+uw/K/JURapFTw")) + "tc.dat";

    [Fact]
    public void FontSizeSavedComesBackInNewPreferences()
    {
        new UserPreferences { expandWindowFontSize = 22 }.save();

        var loaded = new UserPreferences();
        loaded.load();

        Assert.Equal(22, loaded.expandWindowFontSize);
    }

    [Fact]
    public void MissingOrUnreadableFileKeeps14()
    {
        File.Delete(PreferencesFile);
        var missing = new UserPreferences();
        missing.load();
        Assert.Equal(14, missing.expandWindowFontSize);

        // This is not valid JSON; load is expected to keep 14 rather than throw.
        File.WriteAllText(PreferencesFile, "{ not json");
        var unreadable = new UserPreferences();
        unreadable.load();
        Assert.Equal(14, unreadable.expandWindowFontSize);
        File.Delete(PreferencesFile);
    }
}
