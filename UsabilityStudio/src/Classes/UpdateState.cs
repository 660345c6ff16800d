using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using UsabilityStudio.Data_Classes;
using UsabilityStudio.Properties;

namespace UsabilityStudio.Classes
{
    public static class UpdateState
    {
        /// <summary>
        /// The update that UpdateChecker found and downloaded.
        /// </summary>
        public static class DownloadedUpdate
        {
            public static bool isUpdateAvailable;
            public static string updateExePath;
            public static string updateVersion;

            /// <summary>
            /// Offers the downloaded installer while it still exists, and starts it when the user
            /// agrees.
            /// </summary>
            public static void checkInstallerExists()
            {
                if (!isUpdateAvailable) return;
                if (!File.Exists(updateExePath))
                {
                    isUpdateAvailable = false;
                    return;
                }
                if (MessageBox.Show("Version " + updateVersion + " is ready to install. Install it now?", Resources.AppName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Process.Start(updateExePath);
                    Application.Current.Shutdown();
                }
            }
        }

        public static class ProcessHandles
        {
            public static List<Workspace> allProjects = new List<Workspace>();

            public static bool IsLicensed()
            {
                return SketchmanStudio.ISV.LicenseManager.GetInstance().IsLicensed;
            }

            /// <summary>
            /// After the licence changed: the main window shows the new state.
            /// </summary>
            public static void OnActivation()
            {
                if (Application.Current.MainWindow is Windows.Window1 mainWindow) mainWindow.ShowLicenseState();
            }
        }
    }
}
