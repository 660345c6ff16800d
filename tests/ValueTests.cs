/*
 * Unit tests for the value helpers and the folder setup. They check that escaping and timestamps
 * turn back into the input, and that null or bad input gives an empty string, zero or null. They
 * check that a command line keeps every added flag in order, that each workspace gets its own GUID
 * folder, and that a lookup by a shared session id gives back the first session added.
 */
using UsabilityStudio.Data_Classes;
using UsabilityStudio.ServiceClasses;
using Xunit;

public class ValueTests
{
    [Fact]
    public void EscapedTextComesBackAndNullGivesEmpty()
    {
        string text = "It's \"a\": C:\\x/y\r\n; 50% *&+ (b)";
        string escaped = ValueEscaper.Escape(text);
        // The escaped form must contain none of these characters, each checked on its own.
        Assert.DoesNotContain(escaped, c => "'\":\r\n\\/;*%&+()".Contains(c));
        Assert.Equal(text, ValueEscaper.Unescape(escaped));
        Assert.Equal("", ValueEscaper.Escape(null));
        Assert.Equal("", ValueEscaper.Unescape(null));
    }

    [Fact]
    public void CommandArgumentsQuoteValuesAndSetOnlyTheFirstKnownOne()
    {
        var args = new CommandArguments();
        args.AddArgument("-i ", "a b");
        args.AddArgument("-o ", "c");
        args.AddArgument("-i ", "d");
        // Each value is wrapped in quotes and followed by a space, and the repeated "-i " is kept.
        Assert.Equal("-i \"a b\" -o \"c\" -i \"d\" ", args.toString());

        args.SetArgument("-i ", "x");
        args.SetArgument("-z ", "y");
        // Only the first "-i " changes, and the unknown "-z " adds nothing.
        Assert.Equal("-i \"x\" -o \"c\" -i \"d\" ", args.toString());
    }

    [Fact]
    public void TimestampsRoundTripAndHashesAreStable()
    {
        var time = new DateTime(2024, 1, 2, 3, 4, 5);
        long stamp = CursorStateParser.ToTimestamp(time);
        // The timestamp is the yyyyMMddHHmmss digits read as a number: 2024-01-02 03:04:05 gives
        // 20240102030405.
        Assert.Equal(20240102030405, stamp);
        Assert.Equal(time, CursorStateParser.ParseDateTime("yyyyMMddHHmmss", stamp.ToString()));
        Assert.Equal(0, CursorStateParser.ToTimestamp(null));
        // Text that can't be parsed gives null instead of throwing.
        Assert.Null(CursorStateParser.ParseDateTime("yyyyMMddHHmmss", "not a time"));

        string hash = CursorStateParser.ComputeHash("SESSION one");
        Assert.Equal(hash, CursorStateParser.ComputeHash("SESSION one"));
        Assert.NotEqual(hash, CursorStateParser.ComputeHash("SESSION two"));
        Assert.Matches("^[0-9a-f]{32}$", hash);
    }

    [Fact]
    public void WorkspacesGetTheirOwnFolderAndFindSessionsById()
    {
        Workspace first = Workspace.Create("Shop", "checkout");
        Workspace second = Workspace.Create("Shop");
        Assert.Equal(("Shop", "checkout", 0), (first.name, first.description, first.id));
        Assert.True(Guid.TryParse(first.directory, out _));
        Assert.NotEqual(first.directory, second.directory);

        var a = new Session { id = 4 };
        var b = new Session { id = 4 };
        first.Sessions.AddRange(new[] { a, b });
        // Both sessions have id 4, so the first one added is returned.
        Assert.Same(a, first.sessionById(4));
        Assert.Null(first.sessionById(5));
    }
}

/// <summary>
/// Shares the machine-wide data folder with the update check, so the two don't run at once.
/// </summary>
[Collection("CommonDataPath")]
public class AppPathsTests
{
    [Fact]
    public void InitPathsMakesTheSharedUserAndCacheFolders()
    {
        bool commonWasThere = Directory.Exists(AppPaths.CommonDataPath);
        AppPaths.initPaths();
        Assert.True(Directory.Exists(AppPaths.CommonDataPath));
        Assert.True(Directory.Exists(AppPaths.UserDataPath));
        Assert.True(Directory.Exists(AppPaths.CachePath));
        // The folder is removed only if this test made it.
        if (!commonWasThere) Directory.Delete(AppPaths.CommonDataPath);
    }
}
