/*
 * Handles an activation prompt that offers to order, enter a license code or dismiss. Escape, the
 * dismiss button and the close button all just close the window. Entering a code opens a modal
 * license dialog. When it returns, the shared LicenseManager is queried; if it reports licensed, a
 * confirmation is shown and this window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using UsabilityStudio;
using UsabilityStudio.Windows;
using SketchmanStudio.ISV;
using UsabilityStudio.Properties;
using SketchmanStudio;
namespace UsabilityStudio.Windows {
    /// <summary>
    /// Interaction logic for ActivationWindow.xaml
    /// </summary>
    public partial class ActivationWindow : Window {
        public App CurrentApp{
            get{
                return (App)Application.Current;
            }
        }
        public ActivationWindow() {
            InitializeComponent();
        }
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Runs on key release; every key other than Escape is ignored.
            if(e.Key==Key.Escape) Close();
        }
        private void OrderButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(UsabilityStudio.Properties.Resources.UrlOrder);
        }
        private void LicenseButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseWindow licenseWindow=new LicenseWindow();
            licenseWindow.Owner=this;
            licenseWindow.ShowDialog();
            // Runs only after ShowDialog returns; if the entry was cancelled or left the product
            // unlicensed, nothing happens and the prompt stays open.
            if(LicenseManager.GetInstance().IsLicensed)
            {
                MessageBox.Show(StringTable.__ds("uaTLUU4qrsOmIAS6eIOM9TEaufy46Z4gN6pnUMVt+e/msakoeJU1DA=="), StringTable.__ds("NJdoKWxEqX5Q9Byb5a+kog=="), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Close();
            }
        }
        private void DismissButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
