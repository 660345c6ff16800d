/*
 * Runs UpdateChecker.CheckForUpdate against an UpdateServer listening at Resources.PublicAPI. It
 * then checks what the update check leaves in UpdateState.DownloadedUpdate and in
 * AppPaths.CommonDataPath. The check finishes in the background, so each test polls with WaitFor
 * until the expected outcome appears or 20 seconds pass, and then asserts. Being in the
 * CommonDataPath collection keeps these tests from running in parallel with others that use that
 * folder. The constructor clears the static update state, and Dispose deletes the files listed in
 * written, and the folder too if this test created it.
 */
using System.Diagnostics;
using System.Reflection;
using Ionic.Zip;
using SketchmanStudio.ISV.PublicApi;
using UsabilityStudio.Classes;
using UsabilityStudio.Properties;
using UsabilityStudio.ServiceClasses;
using Xunit;

/// <summary>
/// The update check as the program starts it, against the update-server stand-in at PublicAPI.
/// </summary>
[Collection("CommonDataPath")]
public class UpdateCheckTests : IDisposable
{
    private readonly string work = Path.Combine(TestFolders.Root, "update-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// This field is set before the constructor creates the folder, so Dispose deletes the folder
    /// only when this test made it.
    /// </summary>
    private readonly bool commonFolderWasThere = Directory.Exists(AppPaths.CommonDataPath);
    private readonly List<string> written = new List<string>();
    /// <summary>
    /// Installer and download names start with the app code name, with ':' replaced by '-'.
    /// </summary>
    private static readonly string installerPrefix = Resources.AppCodeName.Replace(":", "-");

    public UpdateCheckTests()
    {
        Directory.CreateDirectory(work);
        Directory.CreateDirectory(AppPaths.CommonDataPath);
        // UpdateState is static, so whatever an earlier test left there is cleared.
        UpdateState.DownloadedUpdate.isUpdateAvailable = false;
        UpdateState.DownloadedUpdate.updateExePath = UpdateState.DownloadedUpdate.updateVersion = null;
    }

    public void Dispose()
    {
        foreach (string file in written) File.Delete(file);
        if (!commonFolderWasThere) Directory.Delete(AppPaths.CommonDataPath, true);
    }

    private UpdateServer StartServer(string version)
    {
        string zipPath = Path.Combine(work, "update.zip");
        using (ZipFile zip = new ZipFile())
        {
            // The entry's text names the version, so the extracted installer can be matched to it.
            zip.AddEntry("setup.exe", "installer " + version);
            zip.Save(zipPath);
        }
        UpdateServer server = new UpdateServer(Resources.PublicAPI, version, zipPath);
        server.Start();
        return server;
    }

    private static void WaitFor(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed < TimeSpan.FromSeconds(20)) Thread.Sleep(50);
    }

    [Fact]
    public void NewerVersionIsDownloadedAndOffered()
    {
        // The installer is expected in CommonDataPath, named prefix, underscore, version, ".exe".
        string installer = Path.Combine(AppPaths.CommonDataPath, installerPrefix + "_99.0.0.0.exe");
        written.Add(installer);
        using (StartServer("99.0.0.0"))
        {
            UpdateChecker.CheckForUpdate();
            WaitFor(() => UpdateState.DownloadedUpdate.isUpdateAvailable);
        }

        Assert.True(UpdateState.DownloadedUpdate.isUpdateAvailable);
        Assert.Equal(installer, UpdateState.DownloadedUpdate.updateExePath);
        Assert.Equal("99.0.0.0", UpdateState.DownloadedUpdate.updateVersion);
        Assert.Equal("installer 99.0.0.0", File.ReadAllText(installer));
        // The downloaded archive is expected to be removed after the installer is extracted.
        Assert.False(File.Exists(Path.Combine(AppPaths.CommonDataPath, installerPrefix + "-update.zip")));
    }

    [Fact]
    public void CorruptArchiveIsNotOfferedAndDoesNotEndTheProcess()
    {
        string zipPath = Path.Combine(work, "broken.zip");
        // This text is served as the archive, and it can't be read as a zip.
        File.WriteAllText(zipPath, "not a zip");
        string download = Path.Combine(AppPaths.CommonDataPath, installerPrefix + "-update.zip");
        written.Add(download);
        using (UpdateServer server = new UpdateServer(Resources.PublicAPI, "99.0.0.0", zipPath))
        {
            server.Start();
            UpdateChecker.CheckForUpdate();
            WaitFor(() => File.Exists(download));
            // The completion handler runs right after the download; without its own catch the
            // failed read of the archive ends the process here.
            Thread.Sleep(1000);
        }

        Assert.False(UpdateState.DownloadedUpdate.isUpdateAvailable);
        // Neither the update state nor the folder shows an installer.
        Assert.False(File.Exists(Path.Combine(AppPaths.CommonDataPath, installerPrefix + "_99.0.0.0.exe")));
    }

    [Fact]
    public void SameVersionDeletesOldInstallersAndOffersNothing()
    {
        string oldInstaller = Path.Combine(AppPaths.CommonDataPath, installerPrefix + "_0.9.0.0.exe");
        File.WriteAllText(oldInstaller, "old");
        written.Add(oldInstaller);
        // Serving the assembly's own version means the server reports nothing newer.
        string current = AssemblyName.GetAssemblyName(typeof(UpdateChecker).Assembly.Location).Version.ToString();
        using (StartServer(current))
        {
            UpdateChecker.CheckForUpdate();
            // Old installers are expected to be deleted even when nothing newer is found, so the
            // wait is for the old file to go.
            WaitFor(() => !File.Exists(oldInstaller));
        }

        Assert.False(File.Exists(oldInstaller));
        Assert.False(UpdateState.DownloadedUpdate.isUpdateAvailable);
    }
}
