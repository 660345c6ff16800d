using System.Runtime.CompilerServices;

/// <summary>
/// Points the per-user data and cache folders at a folder of this run, removed when it ends.
/// </summary>
internal static class TestFolders
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "usability-tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => { if (Directory.Exists(Root)) Directory.Delete(Root, true); };
    }
}
