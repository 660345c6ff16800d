/*
 * The caller sets Session and the five device names before showing the window, and loading fills
 * the fields from them. OK writes the edited text back into that same Session object and stores
 * the devices in the app's shared settings, which are then saved to the config file.
 */
using System.Windows;
using UsabilityStudio.Data_Classes;
using UsabilityStudio.ServiceClasses;

namespace UsabilityStudio.Windows
{
    /// <summary>
    /// Edits a session's name and description before it is recorded with the devices chosen in
    /// DeviceSetupWindow; accepting keeps those devices in the app's settings.
    /// </summary>
    public partial class SessionEditWindow : Window
    {
        public App CurrentApp => (App)Application.Current;

        public Session Session { get; set; }
        public string PrimaryVideoDevice { get; set; }
        public string SecondaryVideoDevice { get; set; }
        public string PrimaryAudioDevice { get; set; }
        public string SecondaryAudioDevice { get; set; }
        public string VideoCompressor { get; set; }

        public SessionEditWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NameTextBox.Text = Session.name;
            DescriptionTextBox.Text = Session.description;
            // string.Join turns a null device name into an empty line, so the five lines keep
            // their order.
            DevicesText.Text = string.Join("\n", PrimaryVideoDevice, SecondaryVideoDevice, PrimaryAudioDevice, SecondaryAudioDevice, VideoCompressor);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Session.name = NameTextBox.Text;
            Session.description = DescriptionTextBox.Text;
            CodecSettings settings = CurrentApp.settings;
            settings.PrimaryVideoDevice = PrimaryVideoDevice;
            settings.SecondaryVideoDevice = SecondaryVideoDevice;
            settings.PrimaryAudioDevice = PrimaryAudioDevice;
            settings.SecondaryAudioDevice = SecondaryAudioDevice;
            settings.VideoCompressor = VideoCompressor;
            // If saving throws, DialogResult stays unset and the dialog stays open, though the
            // shared settings already hold the new devices.
            settings.Save(AppPaths.ConfigFilePath);
            DialogResult = true;
        }
    }
}
