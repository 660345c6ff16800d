/*
 * Static helpers that hand URLs to the shell, start the calculator and show the about dialog,
 * discarding launch failures instead of reporting them.
 */
using System;
using UsabilityStudio.Properties;

namespace UsabilityStudio.ServiceClasses
{
    public class SystemLauncher
    {
        public static void OpenUrl(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // If the shell has no handler for the URL, the address is passed to Internet
                // Explorer as an argument, and a second failure is ignored.
                try
                {
                    System.Diagnostics.Process.Start("IExplore.exe", url);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
            }
        }
        internal static void LaunchCalculator()
        {
            try
            {
                System.Diagnostics.Process.Start("calc.exe");
            }
            catch (System.Exception)
            {
            }
        }
        internal static void OpenDownloadPage()
        {
            OpenUrl(Resources.UrlDownload);
        }
        internal static void ShowAboutWindow()
        {
            UsabilityStudio.Windows.AboutWindow about = new UsabilityStudio.Windows.AboutWindow();
            about.Owner = System.Windows.Application.Current.MainWindow;
            about.ShowDialog();

            // Runs only after the dialog closes, because ShowDialog blocks until then.
            Classes.UpdateState.DownloadedUpdate.checkInstallerExists();
        }
    }
}
