/*
 * Shows the current license and lets the user activate or deactivate it. WindowModel holds the
 * form fields, the error flags, the processing flag and the selected tab; LoadLicenseInfo fills it
 * from LicenseManager, and the window uses it as DataContext. Activation checks the input locally,
 * then calls LicenseManager and sets error flags from the response status, opening
 * DeactivateListWindow when the key has too many activations. Deactivation asks for confirmation,
 * then removes the stored license and reloads the model.
 */
namespace UsabilityStudio.Windows
{
    using SketchmanStudio.ISV;
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media.Effects;
    using System.Text.RegularExpressions;
    using SketchmanStudio;


    public partial class LicenseWindow : Window
    {
		public WindowModel viewModel { get; set; } = new WindowModel();

		public LicenseWindow()
        {
            InitializeComponent();
        }


        #region class WindowModel

        /// <summary>
        /// Binding state for the window; every property setter goes through setProperty with its
        /// backing field.
        /// </summary>
        public class WindowModel : ObservableModel
        {
            private string _licensedTo = "";
            private string _expirationDate = "";
            private string _keyEmail = "";
            private string _keyKey = "";
            private bool _isProcessing = false;
            private bool _isErrorActivation = false;
            private bool _isErrorKeyNotFound = false;
            private bool _isErrorKeyExpired = false;
            /// <summary>
            /// Set by LoadLicenseInfo: 0 when no license is held, 1 when one is.
            /// </summary>
            private int _selectedTab = 0;

            public WindowModel()
            {
            }

            public string licensedTo
            {
                set => setProperty(ref _licensedTo, value);
                get => _licensedTo;
            }

            public string expirationDate
            {
                set => setProperty(ref _expirationDate, value);
                get => _expirationDate;
            }

            public string keyEmail
            {
                set => setProperty(ref _keyEmail, value);
                get => _keyEmail;
            }

            public string keyKey
            {
                set => setProperty(ref _keyKey, value);
                get => _keyKey;
            }

            public bool isProcessing
            {
                set => setProperty(ref _isProcessing, value);
                get => _isProcessing;
            }

            public bool isErrorActivation
            {
                set => setProperty(ref _isErrorActivation, value);
                get => _isErrorActivation;
            }

            public bool isErrorKeyNotFound
            {
                set => setProperty(ref _isErrorKeyNotFound, value);
                get => _isErrorKeyNotFound;
            }

            public bool isErrorKeyExpired
            {
                set => setProperty(ref _isErrorKeyExpired, value);
                get => _isErrorKeyExpired;
            }

            public int selectedTab
            {
                set => setProperty(ref _selectedTab, value);
                get => _selectedTab;
            }

            /// <summary>
            /// The empty checks run first because Regex.IsMatch throws on a null input. Both fields
            /// must then match their resource patterns, with the key checked before the email.
            /// </summary>
            public bool isReadyForActivation()
            {
                if (string.IsNullOrEmpty(keyEmail)) return false;
                if (string.IsNullOrEmpty(keyKey)) return false;
                if (!Regex.IsMatch(keyKey, Properties.Resources.Regex_Key)) return false;
                if (!Regex.IsMatch(keyEmail, Properties.Resources.Regex_Email)) return false;

                return true;
            }

            #region me

            public void LoadLicenseInfo()
            {
                // Clears the typed email and key on every reload, including the reload after a
                // successful activation.
                keyEmail = keyKey = "";

                if (Classes.UpdateState.ProcessHandles.IsLicensed())
                {
                    selectedTab = 1;
                    // Shown as the customer name followed by the customer email in parentheses.
                    licensedTo = LicenseManager.GetInstance().licenseData.license.customer.name + " (" + LicenseManager.GetInstance().licenseData.license.customer.email + ")";
                    // Only two license types set expirationDate. The first shows the lifetime
                    // text; the second reads expirationTime as Unix milliseconds and shows it as a
                    // local long date. Any other type keeps the previous expirationDate.
                    if (StringTable.__ds("0QcGdqSKGA3yvyVEWqRU8A==") == LicenseManager.GetInstance().licenseData.license.licenseType)
                    {
                        expirationDate = Properties.Resources.Text_ExpirationDateLifetime;
                    }
                    else if (StringTable.__ds("o3BOV3byI+Y3VEeWmFcw8A==") == LicenseManager.GetInstance().licenseData.license.licenseType)
                    {
                        expirationDate = DateTimeOffset.FromUnixTimeMilliseconds(LicenseManager.GetInstance().licenseData.license.expirationTime).LocalDateTime.ToLongDateString();
                    }
                }
                else
                {
                    licensedTo = "";
                    expirationDate = "";
                    selectedTab = 0;
                }
            }

            #endregion
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e) // Event.Window.Loaded
        {
            viewModel.LoadLicenseInfo();
            // The model is loaded before it becomes DataContext, so the first binding pass already
            // sees the license values.
            DataContext = viewModel;
        }

        private void btnActivate_Click(object sender, RoutedEventArgs e) // Event.Button.Activate
        {
            // Invalid or empty input returns without a message or any flag change.
            if (!viewModel.isReadyForActivation()) return;

            // Old error flags are cleared so only the outcome of this attempt shows.
            viewModel.isErrorKeyExpired = viewModel.isErrorKeyNotFound = viewModel.isErrorActivation = false;

            viewModel.isProcessing = true;

            // Sends the email, the key, the executing assembly's version string and the app code
            // name; .Result waits here until the call finishes.
            var response = LicenseManager.Activate(viewModel.keyEmail, viewModel.keyKey, AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version.ToString(), Properties.Resources.AppCodeName).Result;
            if (response != null)
            {
                // A successful response with a status other than success changes nothing but the
                // processing flag, and a null response is handled the same way.
                if (response.isSuccess)
                {
                    if (response.status == ActivationResponse.ResponseStatus.success)
                    {
                        viewModel.LoadLicenseInfo();
                    }
                }
                else
                {
                    if (response.status == ActivationResponse.ResponseStatus.error_key_not_found)
                    {
                        // isErrorActivation is set alongside each specific flag, so it marks any
                        // known activation error.
                        viewModel.isErrorKeyNotFound = viewModel.isErrorActivation = true;
                    }
                    else if (response.status == ActivationResponse.ResponseStatus.error_key_expired)
                    {
                        viewModel.isErrorKeyExpired = viewModel.isErrorActivation = true;
                    }
                    else if (response.status == ActivationResponse.ResponseStatus.error_key_has_too_many_activations)
                    {
                        // Hands the server's activation list to a modal child window. Activation
                        // is not retried after that window closes, so the user presses Activate
                        // again.
                        var deactivateListWindow = new DeactivateListWindow();
                        deactivateListWindow.Owner = this;
                        deactivateListWindow.dataActivationItems = response.activations;
                        deactivateListWindow.ShowDialog();
                    }
                    else
                    {
                        Console.WriteLine("ERROR");
                    }
                }
            }

            // Reached on every path, including a null response.
            viewModel.isProcessing = false;
        }

        private void btnDeactivate_Clicked(object sender, RoutedEventArgs e)
        {
            // Yes is the default button; any other answer leaves the license untouched.
            if (MessageBox.Show(Properties.Resources.Question_DeactivateLicense, Properties.Resources.AppName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                viewModel.isProcessing = true;
                // Sends the stored license key with the current license data. A result without a
                // value keeps the local license and the shown info.
                var isDeactivated = LicenseManager.Deactivate(LicenseManager.GetInstance().getLicenseKey(), LicenseManager.GetInstance().licenseData.license).Result;

                if (isDeactivated.HasValue)
                {
                    // The license is removed before the reload, which reads the license state
                    // again.
                    LicenseManager.GetInstance().removeLicense();
                    viewModel.LoadLicenseInfo();
                }
                viewModel.isProcessing = false;
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e) // Event.Window.KeyUp
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            if (e.Key == Key.Return)
            {
                // Return activates only when one of the two input boxes has focus. Null event args
                // are fine because btnActivate_Click does not read them.
                if (textEmail.IsFocused || textKey.IsFocused) btnActivate_Click(sender, null);
            }
        }

        private void btnClose_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void hyperlinkRecovery_Clicked(object sender, MouseButtonEventArgs e) // Event.TextBlock.RecoveryLicense
        {
            // Both hyperlinks open a URL taken from resources through SystemLauncher.
            ServiceClasses.SystemLauncher.OpenUrl(Properties.Resources.UrlSupport);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e) // Event.Window.KeyDown
        {
            if (e.Key == Key.Escape)
            {
                // On a window shown with ShowDialog, setting DialogResult closes it and makes
                // ShowDialog return false.
                DialogResult = false;
            }
        }

        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which this left-button-down handler guarantees,
            // and moves the window with the mouse.
            DragMove();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e) // Event.Button.Close
        {
            Close();
        }

        private void hyperlinkBuyNow_Clicked(object sender, MouseButtonEventArgs e) // Event.TextBlock.BuyLicense
        {
            ServiceClasses.SystemLauncher.OpenUrl(Properties.Resources.UrlOrder);
        }
    }
}
