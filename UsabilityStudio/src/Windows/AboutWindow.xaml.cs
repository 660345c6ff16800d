/*
 * Handles the about dialog's buttons: closing it, opening the order URL held in resources, and
 * opening a license-entry dialog. After that dialog closes, the shared LicenseManager instance is
 * checked. Only if it reports licensed is a confirmation shown and this window closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using UsabilityStudio;
using UsabilityStudio.Windows;
using SketchmanStudio.ISV;
using UsabilityStudio.Properties;
using SketchmanStudio;
namespace UsabilityStudio.Windows {
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window {
        public App CurrentApp{
            get{
                return (App)Application.Current;
            }
        }
        public AboutWindow() {
            InitializeComponent();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void OrderButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(UsabilityStudio.Properties.Resources.UrlOrder);
        }
        private void EnterCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            LicenseWindow licenseWindow=new LicenseWindow();
            // Owner ties the license dialog to this window, and ShowDialog blocks until it closes,
            // so the license check below sees the result of the entry.
            licenseWindow.Owner=this;
            licenseWindow.ShowDialog();
            if(LicenseManager.GetInstance().IsLicensed)
            {
                MessageBox.Show(StringTable.__ds("uaTLUU4qrsOmIAS6eIOM9TEaufy46Z4gN6pnUMVt+e/msakoeJU1DA=="), StringTable.__ds("NJdoKWxEqX5Q9Byb5a+kog=="), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Close();
            }
        }
    }
}
