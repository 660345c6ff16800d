/*
 * Checks on a background task for a release newer than the running assembly and records a ready
 * installer path in UpdateState.DownloadedUpdate. When the release is newer, an installer already
 * in the common data folder is reused; otherwise a zip is downloaded asynchronously, extracted,
 * and its contents are handed on toward that installer name. When it is not newer, leftover
 * installers for the app are deleted. Failures are swallowed.
 */
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using SketchmanStudio;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.IO;
using UsabilityStudio.Classes;
using UsabilityStudio.Properties;
using SketchmanStudio.ISV.PublicApi;

namespace UsabilityStudio.ServiceClasses
{
    public class UpdateChecker
    {
        public static void CheckForUpdate()
        {
            // CheckForUpdate returns at once, so callers can't expect UpdateState to be set when
            // it returns.
            Task.Run(() =>
            {
                try
                {
                    // Blocks this pool thread on .Result, and a fault surfaces as an
                    // AggregateException that the outer catch absorbs.
                    UpdateInfo response = UpdateApiClient.GetLatestVersionData(Resources.PublicAPI, Resources.AppCodeName, AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version).Result;
                    if (response != null)
                    {
                        // A malformed version string throws here and also lands in the outer
                        // catch. For example, 2.1.0 compared with a running 2.0.5 takes the update
                        // path.
                        Version latestVersion = new Version(response.version);
                        if (latestVersion > AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version)
                        {
                            // ':' is not allowed in Windows file names, so a code name A:B and
                            // version 2.1.0 give A-B_2.1.0.exe.
                            string installerPath = Path.Combine(AppPaths.CommonDataPath, UsabilityStudio.Properties.Resources.AppCodeName.Replace(":", "-") + "_" + response.version + ".exe");
                            AppFolders.folderCleanup(AppPaths.CommonDataPath);
                            if (File.Exists(installerPath))
                            {
                                UpdateState.DownloadedUpdate.isUpdateAvailable = true;
                                UpdateState.DownloadedUpdate.updateExePath = installerPath;
                                UpdateState.DownloadedUpdate.updateVersion = latestVersion.ToString();
                            }
                            else
                            {
                                string updatePath = Path.Combine(AppPaths.CommonDataPath, UsabilityStudio.Properties.Resources.AppCodeName.Replace(":", "-") + "-update.zip");
                                System.Net.WebClient updateClient = new System.Net.WebClient();
                                // The handler is attached before the download starts. It disposes
                                // the client first and skips extraction on error or cancellation.
                                updateClient.DownloadFileCompleted += delegate (object sender, System.ComponentModel.AsyncCompletedEventArgs e)
                                {
                                    updateClient.Dispose();
                                    if (e.Error != null || e.Cancelled)
                                        return;
                                    // This runs later on a thread of its own, outside the outer try,
                                    // so a corrupt archive is caught here.
                                    try
                                    {
                                        using (ZipFile zip = ZipFile.Read(updatePath))
                                        {
                                            foreach (ZipEntry z in zip)
                                            {
                                                string fileName = z.FileName;
                                                // Each entry overwrites any existing file and is
                                                // then passed to renameAndMove with the same
                                                // installerPath target.
                                                z.Extract(AppPaths.CommonDataPath, ExtractExistingFileAction.OverwriteSilently);
                                                AppFolders.renameAndMove(Path.Combine(AppPaths.CommonDataPath, fileName), installerPath);
                                            }
                                        }
                                        AppFolders.DeleteFile(updatePath);
                                        // State is published only after extraction and cleanup
                                        // complete, so the flag is not set for a half-unpacked
                                        // archive.
                                        UpdateState.DownloadedUpdate.isUpdateAvailable = true;
                                        UpdateState.DownloadedUpdate.updateExePath = installerPath;
                                        UpdateState.DownloadedUpdate.updateVersion = latestVersion.ToString();
                                    }
                                    catch { }
                                };
                                updateClient.DownloadFileAsync(new Uri(response.downloadUrl), updatePath);
                            }
                        }
                        else
                        {
                            // The pattern has no underscore, so every .exe whose name starts with
                            // the adjusted code name is removed.
                            string[] installerFiles = Directory.GetFiles(AppPaths.CommonDataPath, UsabilityStudio.Properties.Resources.AppCodeName.Replace(":", "-") + "*.exe");
                            foreach (string installer in installerFiles)
                            {
                                AppFolders.DeleteFile(installer);
                            }
                        }
                    }
                }
                catch { }
            });
        }
    }
}
