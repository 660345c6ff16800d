/*
 * Shows the About dialog: on load it fills in the assembly version and either the current license
 * key or an unregistered notice, and shows the deactivate button only when licensed. Deactivation
 * asks for confirmation, waits for the license manager's result, and only on a definite true
 * resets the label, hides the button, removes the stored license and notifies activation handlers.
 * OK or Escape closes the window, and the link opens the website URL from resources.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using UsabilityStudio.Classes;

namespace UsabilityStudio.Windows
{
    public partial class AboutWindow2 : Window
    {
        public App CurrentApp
        {
            get { return (App)App.Current; }
        }

        public AboutWindow2()
        {
            InitializeComponent();
        }


        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key) this.Close();
        }

        private void WindowAbout_Loaded(object sender, RoutedEventArgs e)
        {
            // The version is read from the assembly file at the executing assembly's path on disk.
            Version version = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version;
            fullVersion.Text = SketchmanStudio.StringTable.__ds("gY6jVc059aE=") + version.ToString();
            // The licensed flag picks one of two display states, and the unlicensed state is the
            // one restored after deactivation.
            if (SketchmanStudio.ISV.LicenseManager.GetInstance().IsLicensed)
            {
                LicenseLabel.Content = SketchmanStudio.ISV.LicenseManager.GetInstance().licenseData.license.key.code;
                buttonDeactivate.Visibility = Visibility.Visible;
            }
            else
            {
                LicenseLabel.Content = Properties.Resources.TextUnregisteredVersion;
                buttonDeactivate.Visibility = Visibility.Collapsed;
            }
        }

        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start(Properties.Resources.UrlWebSite);
        }

        private void buttonDeactivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Yes is the default button, so pressing Enter confirms.
                if (MessageBox.Show(Properties.Resources.Question_DeactivateLicense, Properties.Resources.AppName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    // Blocks until the deactivation task completes, passing the license file path
                    // and the current license record.
                    bool? deactivated = SketchmanStudio.ISV.LicenseManager.Deactivate(SketchmanStudio.ISV.LicenseManager.GetInstance().GetLicenseFilePath(), SketchmanStudio.ISV.LicenseManager.GetInstance().licenseData.license).Result;
                    // A null or false result leaves the dialog and the stored license unchanged.
                    // Any exception is caught below with the same outcome.
                    if (deactivated.HasValue && deactivated.Value)
                    {
                        LicenseLabel.Content = Properties.Resources.TextUnregisteredVersion;
                        buttonDeactivate.Visibility = Visibility.Collapsed;
                        SketchmanStudio.ISV.LicenseManager.GetInstance().removeLicense();
                        UpdateState.ProcessHandles.OnActivation();
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
