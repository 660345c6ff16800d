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
        public Session Session
        {
            get;
            set;
        }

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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CodecFilter codecFilter=new CodecFilter();

            // Setting SelectedIndex raises SelectionChanged at once. The primary camera is chosen
            // before the secondary list is filled, so that first event finds no secondary camera
            // and releases both graphs. Previews start only once the secondary camera is set.
            foreach(var li in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
                PrimaryVideoComboBox.Items.Add(li.Name);
            int _ln;
            // A stored device that is unset or no longer present falls back to the first entry.
            _ln=PrimaryVideoComboBox.Items.IndexOf(CurrentApp.settings.PrimaryVideoDevice);
            if(-1==_ln) PrimaryVideoComboBox.SelectedIndex=0;
            else PrimaryVideoComboBox.SelectedIndex=_ln;
            foreach(var li in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
                SecondaryVideoComboBox.Items.Add(li.Name);
            _ln=SecondaryVideoComboBox.Items.IndexOf(CurrentApp.settings.SecondaryVideoDevice);
            if(-1==_ln) SecondaryVideoComboBox.SelectedIndex=0;
            else SecondaryVideoComboBox.SelectedIndex=_ln;

            foreach(var li in DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice))
                PrimaryAudioComboBox.Items.Add(li.Name);
            // The string-table entry is appended after the devices, so index 0, the fallback, is
            // still the first device when one exists.
            PrimaryAudioComboBox.Items.Add(SketchmanStudio.StringTable.__ds("r5qtjguSWgc="));
            _ln=PrimaryAudioComboBox.Items.IndexOf(CurrentApp.settings.PrimaryAudioDevice);
            if(-1==_ln) PrimaryAudioComboBox.SelectedIndex=0;
            else PrimaryAudioComboBox.SelectedIndex=_ln;

            foreach(var li in DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice))
                SecondaryAudioComboBox.Items.Add(li.Name);
            SecondaryAudioComboBox.Items.Add(SketchmanStudio.StringTable.__ds("r5qtjguSWgc="));
            _ln=SecondaryAudioComboBox.Items.IndexOf(CurrentApp.settings.SecondaryAudioDevice);
            if(-1==_ln) SecondaryAudioComboBox.SelectedIndex=0;
            else SecondaryAudioComboBox.SelectedIndex=_ln;

            // A compressor is listed only if its lowercased name contains at least one
            // SupportedCodecs entry. Contains is case-sensitive, so an entry with capitals never
            // matches.
            foreach(var device
                        in DsDevice.GetDevicesOfCat(FilterCategory.VideoCompressorCategory))
                if(0<codecFilter.SupportedCodecs
                            .Where(x => device.Name.ToLower().Contains(x))
                            .Count())
                    VideoCompressorComboBox.Items.Add(device.Name);
                        
            _ln=VideoCompressorComboBox.Items.IndexOf(CurrentApp.settings.VideoCompressor);
            if(-1==_ln) VideoCompressorComboBox.SelectedIndex=0;
            else VideoCompressorComboBox.SelectedIndex=_ln;
            UpdateSaveButton();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Previews are stopped before the checks below, so a Save that returns early leaves
            // both previews off until a camera selection changes again.
            primaryPipeline.ReleaseGraph();
            secondaryPipeline.ReleaseGraph();

            string _ls1, _ls2, _ls3, _ls4, _ls5;
            _ls1=PrimaryVideoComboBox.SelectedItem as string;
            _ls2=SecondaryVideoComboBox.SelectedItem as string;
            _ls3=PrimaryAudioComboBox.SelectedItem as string;
            _ls4=SecondaryAudioComboBox.SelectedItem as string;
            _ls5=VideoCompressorComboBox.SelectedItem as string;

            if(string.IsNullOrEmpty(_ls1) || string.IsNullOrEmpty(_ls2) || _ls1==_ls2) return;

            // Equal audio choices are accepted only when both are "None".
            if(_ls3==_ls4 && (!"None".Equals(_ls4))) return;

            if(string.IsNullOrEmpty(_ls5)) return;

            SessionEditWindow editWindow;
            editWindow=new SessionEditWindow();
            editWindow.Owner=this;
            editWindow.Session=Session;
            editWindow.PrimaryVideoDevice=_ls1;
            editWindow.SecondaryVideoDevice=_ls2;
            editWindow.PrimaryAudioDevice=_ls3;
            editWindow.SecondaryAudioDevice=_ls4;
            editWindow.VideoCompressor=_ls5;
            // ShowDialog blocks until the editor closes. The session is saved afterwards, whatever
            // the editor's result.
            editWindow.ShowDialog();
            SessionService.SaveSession(Session);
            // Owner must be a Window1, or this cast throws.
            var mainWindow=(Window1) Owner;
            mainWindow.SessionListBox.Items.Refresh();
            // Clearing and restoring the index makes the main list raise SelectionChanged again,
            // so its selection handlers rerun for the same item.
            var _ln=mainWindow.SessionListBox.SelectedIndex;
            mainWindow.SessionListBox.SelectedIndex=-1;
            mainWindow.SessionListBox.SelectedIndex=_ln;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            primaryPipeline.ReleaseGraph();
            secondaryPipeline.ReleaseGraph();
        }

        private void PrimaryVideoComboBox_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            string _ls1=PrimaryVideoComboBox.SelectedItem as string;
            string _ls2=SecondaryVideoComboBox.SelectedItem as string;
            // Both previews run only when two different, non-empty cameras are chosen. Otherwise
            // both graphs are released, so this dialog never opens one camera in both pipelines.
            if(_ls1!=_ls2 && !string.IsNullOrEmpty(_ls1) && !string.IsNullOrEmpty(_ls2))
            {
                try
                {
                    // Both pipelines restart on every camera change. A failure in either is shown
                    // and leaves the dialog open.
                    primaryPipeline.StartPreview(_ls1, PrimaryPreviewHost.Child.Handle);
                    secondaryPipeline.StartPreview(_ls2, SecondaryPreviewHost.Child.Handle);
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

        private void PrimaryAudioComboBox_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            UpdateSaveButton();
        }

        private void SecondaryVideoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string _ls1=PrimaryVideoComboBox.SelectedItem as string;
            string _ls2=SecondaryVideoComboBox.SelectedItem as string;
            if(_ls1!=_ls2 && !string.IsNullOrEmpty(_ls1) && !string.IsNullOrEmpty(_ls2))
            {
                try
                {
                    primaryPipeline.StartPreview(_ls1, PrimaryPreviewHost.Child.Handle);
                    secondaryPipeline.StartPreview(_ls2, SecondaryPreviewHost.Child.Handle);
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
        /// Runs after every combo box change and once after loading, so the button always reflects
        /// the current choices.
        /// </summary>
        private void UpdateSaveButton()
        {
            string _ls1, _ls2, _ls3, _ls4, _ls5;
            _ls1=PrimaryVideoComboBox.SelectedItem as string;
            _ls2=SecondaryVideoComboBox.SelectedItem as string;
            _ls3=PrimaryAudioComboBox.SelectedItem as string;
            _ls4=SecondaryAudioComboBox.SelectedItem as string;
            _ls5=VideoCompressorComboBox.SelectedItem as string;
            // Saving needs two chosen cameras that differ.
            if(string.IsNullOrEmpty(_ls1) || string.IsNullOrEmpty(_ls2) || _ls1==_ls2)
            {
                SaveButton.IsEnabled=false;
                return;
            }
            // Two equal audio choices block saving unless both are "None".
            if(_ls3==_ls4 && (!"None".Equals(_ls4)))
            {
                SaveButton.IsEnabled=false;
                return;
            }
            if(null==_ls5)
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
