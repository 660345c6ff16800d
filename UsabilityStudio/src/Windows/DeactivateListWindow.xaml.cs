/*
 * Lists a license's activations, lets the user deactivate the selected ones, and closes once none
 * remain. The opener fills dataActivationItems before showing the window, and Window_Loaded binds
 * that list to listActivations. buttonDeactivate_Click sends each selected item through
 * deactivateActivation and drops it from the list when the call reports a value.
 */
namespace UsabilityStudio.Windows
{
    using SketchmanStudio.ISV;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Threading.Tasks;


    public partial class DeactivateListWindow : Window
    {
        /// <summary>
        /// Filled by the opener before ShowDialog. Loaded binds this exact list, so removals made
        /// here are what the list shows after a rebind.
        /// </summary>
        public List<ActivationItem> dataActivationItems = new List<ActivationItem>();

        public DeactivateListWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) // Event.Window.Loaded
        {
            path.Visibility = Visibility.Collapsed;
            listActivations.ItemsSource = null;
            listActivations.ItemsSource = dataActivationItems;
        }

        private void buttonDeactivate_Click(object sender, RoutedEventArgs e)
        {
            path.Visibility = Visibility.Visible;

            // The selection is copied first because rebinding ItemsSource inside the loop changes
            // SelectedItems, and enumerating it while it changes would throw.
            var selectedItems = new List<ActivationItem>();

            foreach (var item in listActivations.SelectedItems)
            {
                selectedItems.Add(item as ActivationItem);
            }
            foreach (var activationItem in selectedItems)
            {
                if (deactivateActivation(activationItem).Result == true)
                {
                    dataActivationItems.Remove(activationItem);
                    // List<T> raises no change events, so clearing and reassigning ItemsSource
                    // makes the list control read the shortened list again.
                    listActivations.ItemsSource = null;
                    listActivations.ItemsSource = dataActivationItems;
                }
            }

            path.Visibility = Visibility.Collapsed;

            if (dataActivationItems.Count == 0) Close();

        }

        /// <summary>
        /// Runs one deactivation on a worker thread. It yields true only when
        /// LicenseManager.Deactivate returns a value, and false when it returns none or anything
        /// throws.
        /// </summary>
        private Task<bool> deactivateActivation(ActivationItem activationItem)
        {
            return Task.Run(() =>
            {
                try
                {
                    var request = new ActivationRequest()
                    {
                        activationId = activationItem.activationId,
                        machineId = activationItem.machineId,
                        machineName = activationItem.machineName
                    };

                    var response = LicenseManager.Deactivate(activationItem.licenseKey, request).Result;

                    if (response.HasValue) return true;
                }
                catch
                {

                }
                return false;
            });
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e) // Event.Button.Cancel
        {
            Close();
        }
    }
}
