/*
 * Lets the user choose two distinct cameras, two audio inputs and a video compressor for a
 * session, and shows live previews of both cameras while they choose. On load the lists are filled
 * from the DirectShow device categories and preset from the app settings. Every selection change
 * re-runs the same checks that decide whether Save is enabled. Save stops both previews, hands the
 * choices and the Session to a modal SessionEditWindow, saves the session and refreshes the
 * owner's session list. The two preview pipelines are shared by the selection handlers, Save and
 * Close, and each of these may release them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFMediaKit.DirectShow.Interop;

using UsabilityStudio.Data_Classes;
using UsabilityStudio.ServiceClasses;

namespace UsabilityStudio.Windows
{
    /// <summary>
    /// Interaction logic for DeviceSetupWindow.xaml
    /// </summary>
    public partial class DeviceSetupWindow : System.Windows.Window
    {
        #region INTERFACE Members✹

        #region DATA Properties
        /// <summary>
        /// Set by the caller before the window is shown. It is passed to the editor and saved on
        /// Save.
        /// </summary>
        public Session Session
        {
            get;
            set;
        }

        /// <summary>
        /// Casts Application.Current, so the running application must be an App. It is used to read
        /// the saved device settings.
        /// </summary>
        public App CurrentApp
        {
            get
            {
                return (App)Application.Current;
            }
        }
        #endregion
        #endregion

        #region INTERNAL Members✹
        /// <summary>
        /// One preview graph per camera. Both are released before the choices go to the session
        /// editor, and when the window closes.
        /// </summary>
        private VideoCapturePipeline primaryPipeline = new VideoCapturePipeline();
        /// <summary>
        /// Draws into SecondaryPreviewHost, as primaryPipeline draws into PrimaryPreviewHost.
        /// </summary>
        private VideoCapturePipeline secondaryPipeline = new VideoCapturePipeline();


        #region Constructor Methods✹
    
        public DeviceSetupWindow()
            {
                InitializeComponent();
            }
        #endregion

        #region Handling Methods✹

        #region LOADING Methods
        #endregion

        #region COMMAND Methods
        #endregion

        #region EVENT-SINK Methods

        /// <summary>
        /// Each list is preset to the saved setting by exact string match, or to its first entry
        /// when the saved name is not among the items.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CodecFilter codecFilter=new CodecFilter();

            foreach(var device in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
                PrimaryVideoComboBox.Items.Add(device.Name);
            int index=PrimaryVideoComboBox.Items.IndexOf(CurrentApp.settings.PrimaryVideoDevice);
            if(-1==index) PrimaryVideoComboBox.SelectedIndex=0;
            else PrimaryVideoComboBox.SelectedIndex=index;
            // The same video devices are enumerated again, so both video lists hold the same names
            // and the user can pick any camera for either role.
            foreach(var device in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
                SecondaryVideoComboBox.Items.Add(device.Name);
            index=SecondaryVideoComboBox.Items.IndexOf(CurrentApp.settings.SecondaryVideoDevice);
            if(-1==index) SecondaryVideoComboBox.SelectedIndex=0;
            else SecondaryVideoComboBox.SelectedIndex=index;

            foreach(var device in DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice))
                PrimaryAudioComboBox.Items.Add(device.Name);
            // An extra entry from the string table is appended after the real audio devices, so it
            // can be saved and matched like a device name.
            PrimaryAudioComboBox.Items.Add(SketchmanStudio.StringTable.__ds("r5qtjguSWgc="));
            index=PrimaryAudioComboBox.Items.IndexOf(CurrentApp.settings.PrimaryAudioDevice);
            if(-1==index) PrimaryAudioComboBox.SelectedIndex=0;
            else PrimaryAudioComboBox.SelectedIndex=index;

            foreach(var device in DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice))
                SecondaryAudioComboBox.Items.Add(device.Name);
            SecondaryAudioComboBox.Items.Add(SketchmanStudio.StringTable.__ds("r5qtjguSWgc="));
            index=SecondaryAudioComboBox.Items.IndexOf(CurrentApp.settings.SecondaryAudioDevice);
            if(-1==index) SecondaryAudioComboBox.SelectedIndex=0;
            else SecondaryAudioComboBox.SelectedIndex=index;

            // A compressor is kept only if its lowercased name contains at least one
            // SupportedCodecs entry. Only the device name is lowercased, so entries must be
            // lowercase to match. For example, if SupportedCodecs held "xvid", a filter named
            // "Xvid MPEG-4 Codec" would lowercase to contain it, the count would be 1 and the
            // filter would be listed.
            foreach(var device
                        in DsDevice.GetDevicesOfCat(FilterCategory.VideoCompressorCategory))
                if(0<codecFilter.SupportedCodecs
                            .Where(x => device.Name.ToLower().Contains(x))
                            .Count())
                    VideoCompressorComboBox.Items.Add(device.Name);
                        
            index=VideoCompressorComboBox.Items.IndexOf(CurrentApp.settings.VideoCompressor);
            if(-1==index) VideoCompressorComboBox.SelectedIndex=0;
            else VideoCompressorComboBox.SelectedIndex=index;
            // Whatever the selection events did while the lists were filling, this final call sets
            // the button from the complete set of choices.
            UpdateSaveButton();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Both previews are stopped before validation. They are therefore off even when a
            // check below returns early and the window stays open.
            primaryPipeline.ReleaseGraph();
            secondaryPipeline.ReleaseGraph();

            string primaryVideo=PrimaryVideoComboBox.SelectedItem as string;
            string secondaryVideo=SecondaryVideoComboBox.SelectedItem as string;
            string primaryAudio=PrimaryAudioComboBox.SelectedItem as string;
            string secondaryAudio=SecondaryAudioComboBox.SelectedItem as string;
            string videoCompressor=VideoCompressorComboBox.SelectedItem as string;

            // The same rules as UpdateSaveButton are applied again here, because the click is
            // refused outright when they fail.
            if(string.IsNullOrEmpty(primaryVideo) || string.IsNullOrEmpty(secondaryVideo) || primaryVideo==secondaryVideo) return;

            // Equal audio choices are refused unless the secondary one is "None". Both "None"
            // passes, while the same microphone twice returns.
            if(primaryAudio==secondaryAudio && (!"None".Equals(secondaryAudio))) return;

            if(string.IsNullOrEmpty(videoCompressor)) return;

            // The editor is modal and owned by this window. Its dialog result is not checked, so
            // the session is saved however the editor was closed.
            SessionEditWindow editWindow=new SessionEditWindow();
            editWindow.Owner=this;
            editWindow.Session=Session;
            editWindow.PrimaryVideoDevice=primaryVideo;
            editWindow.SecondaryVideoDevice=secondaryVideo;
            editWindow.PrimaryAudioDevice=primaryAudio;
            editWindow.SecondaryAudioDevice=secondaryAudio;
            editWindow.VideoCompressor=videoCompressor;
            editWindow.ShowDialog();
            SessionService.SaveSession(Session);
            // The cast requires the owner to be a Window1 and throws otherwise.
            var mainWindow=(Window1) Owner;
            mainWindow.SessionListBox.Items.Refresh();
            var index=mainWindow.SessionListBox.SelectedIndex;
            // Moving the selection to -1 and back raises SelectionChanged on the list, even though
            // it ends on the same index. Handlers for the selected session therefore run again
            // against the saved data.
            mainWindow.SessionListBox.SelectedIndex=-1;
            mainWindow.SessionListBox.SelectedIndex=index;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs on every close, including after Save, where the graphs have already been released
        /// once.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            primaryPipeline.ReleaseGraph();
            secondaryPipeline.ReleaseGraph();
        }

        /// <summary>
        /// Whenever the two names differ and neither is empty, both previews are restarted, each
        /// drawing into the window handle of its host's child. Otherwise both are released, so no
        /// device is previewed in both places. If the primary start throws, the secondary is not
        /// started. The error is shown and the window stays usable.
        /// </summary>
        private void PrimaryVideoComboBox_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            string primaryVideo=PrimaryVideoComboBox.SelectedItem as string;
            string secondaryVideo=SecondaryVideoComboBox.SelectedItem as string;
            if(primaryVideo!=secondaryVideo && !string.IsNullOrEmpty(primaryVideo) && !string.IsNullOrEmpty(secondaryVideo))
            {
                try
                {
                    primaryPipeline.StartPreview(primaryVideo, PrimaryPreviewHost.Child.Handle);
                    secondaryPipeline.StartPreview(secondaryVideo, SecondaryPreviewHost.Child.Handle);
                }
                catch(Exception exc)
                {
                    MessageBox.Show(exc.Message, "Preview");
                }
            }
            else
            {
                primaryPipeline.ReleaseGraph();
                secondaryPipeline.ReleaseGraph();
            }
            UpdateSaveButton();
        }

        /// <summary>
        /// Audio and compressor changes affect no preview. They only re-check Save.
        /// </summary>
        private void PrimaryAudioComboBox_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            UpdateSaveButton();
        }

        /// <summary>
        /// Uses the same logic as PrimaryVideoComboBox_SelectionChanged, so a change to either
        /// handler should be mirrored in the other.
        /// </summary>
        private void SecondaryVideoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string primaryVideo=PrimaryVideoComboBox.SelectedItem as string;
            string secondaryVideo=SecondaryVideoComboBox.SelectedItem as string;
            if(primaryVideo!=secondaryVideo && !string.IsNullOrEmpty(primaryVideo) && !string.IsNullOrEmpty(secondaryVideo))
            {
                try
                {
                    primaryPipeline.StartPreview(primaryVideo, PrimaryPreviewHost.Child.Handle);
                    secondaryPipeline.StartPreview(secondaryVideo, SecondaryPreviewHost.Child.Handle);
                }
                catch(Exception exc)
                {
                    MessageBox.Show(exc.Message, "Preview");
                }
            }
            else
            {
                primaryPipeline.ReleaseGraph();
                secondaryPipeline.ReleaseGraph();
            }
            UpdateSaveButton();
        }

        private void SecondaryAudioComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSaveButton();
        }

        private void VideoCompressorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSaveButton();
        }
        #endregion

        #region STRUCTURAL Methods

        /// <summary>
        /// Must stay in step with the checks in SaveButton_Click. Each failing rule disables the
        /// button and returns, and only a selection that passes all three enables it.
        /// </summary>
        private void UpdateSaveButton()
        {
            string primaryVideo=PrimaryVideoComboBox.SelectedItem as string;
            string secondaryVideo=SecondaryVideoComboBox.SelectedItem as string;
            string primaryAudio=PrimaryAudioComboBox.SelectedItem as string;
            string secondaryAudio=SecondaryAudioComboBox.SelectedItem as string;
            string videoCompressor=VideoCompressorComboBox.SelectedItem as string;
            if(string.IsNullOrEmpty(primaryVideo) || string.IsNullOrEmpty(secondaryVideo) || primaryVideo==secondaryVideo)
            {
                SaveButton.IsEnabled=false;
                return;
            }
            // Two equal audio choices block saving unless both are "None".
            if(primaryAudio==secondaryAudio && (!"None".Equals(secondaryAudio)))
            {
                SaveButton.IsEnabled=false;
                return;
            }
            // Only null is tested here. The list offers no empty name, so an empty selection means
            // no compressor was found or chosen.
            if(null==videoCompressor)
            {
                SaveButton.IsEnabled=false;
                return;
            }
            SaveButton.IsEnabled=true;
        }
        #endregion
        #endregion
    }
    #endregion
}
