/*
 * The main window lists every session of every project from the shared
 * UpdateState.ProcessHandles.allProjects list and opens the app's other windows. Copying a session
 * builds a new Session and lets the export window copy the files. It then saves the copy, reloads
 * all projects and rebuilds the list. ShowLicenseState is also called after activation to refresh
 * the title.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UsabilityStudio.Classes;
using UsabilityStudio.Data_Classes;
using UsabilityStudio.ServiceClasses;

namespace UsabilityStudio.Windows
{
    /// <summary>
    /// The main window: the sessions of all projects, and the way to the other windows.
    /// </summary>
    public partial class Window1 : Window
    {
        public App CurrentApp => (App)Application.Current;

        public Window1()
        {
            InitializeComponent();
            TitleBar.SysButtonsWindow = this;
            ShowSessions();
            ShowLicenseState();
        }

        public void ShowSessions()
        {
            // Flattens and snapshots the sessions: projects with 2 and 3 sessions give a list of
            // 5, and a replaced allProjects shows only after another call.
            SessionListBox.ItemsSource = UpdateState.ProcessHandles.allProjects.SelectMany(x => x.Sessions).ToList();
        }

        /// <summary>
        /// The title tells an unlicensed copy.
        /// </summary>
        public void ShowLicenseState()
        {
            Title = Properties.Resources.AppName;
            // An unlicensed copy gets the title "AppName - TextUnregisteredVersion", built from
            // the two resource strings.
            if (!UpdateState.ProcessHandles.IsLicensed()) Title += " - " + Properties.Resources.TextUnregisteredVersion;
            TitleText.Text = TitleBar.Title = Title;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // The system buttons follow the window state only through this property.
            TitleBar.SysButtonsWindowState = WindowState;
        }

        /// <summary>
        /// Closing the main window ends the app, since startup sets ShutdownMode to
        /// OnMainWindowClose.
        /// </summary>
        private void TitleBar_WindowClosing(object sender, EventArgs e)
        {
            Close();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which this event guarantees.
            DragMove();
        }

        private void DevicesButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(SessionListBox.SelectedItem is Session session)) return;
            DeviceSetupWindow deviceSetup = new DeviceSetupWindow();
            deviceSetup.Owner = this;
            deviceSetup.Session = session;
            deviceSetup.ShowDialog();
        }

        /// <summary>
        /// Copies the selected session's files into a new session of the same project; a failed
        /// copy saves no session.
        /// </summary>
        private void CopySessionButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(SessionListBox.SelectedItem is Session session)) return;
            // The copy keeps id 0, so SaveSession inserts it; its tasks list starts empty and
            // sessionSettings stays null.
            Session copy = new Session()
            {
                name = session.name + " (copy)",
                parentProject = session.parentProject,
                description = session.description,
                sessionType = session.sessionType,
                duration = session.duration,
                dateTime = session.dateTime,
            };
            ProjectRepository.AssignSessionDirectory(copy);
            ExportProgressWindow export = new ExportProgressWindow(ExportProgressWindow.ExportStep.Copy);
            export.Owner = this;
            export.SourceSession = session;
            export.TargetSession = copy;
            // ShowDialog returns bool?, so only an explicit true goes on; false and null both stop
            // here.
            if (export.ShowDialog() != true) return;
            SessionService.SaveSession(copy);
            // Projects are reloaded from the repository rather than the copy being added by hand,
            // then the list is bound again.
            UpdateState.ProcessHandles.allProjects = ProjectRepository.LoadProjects();
            ShowSessions();
        }

        private void DemoButton_Click(object sender, RoutedEventArgs e)
        {
            Demo demo = new Demo();
            demo.Owner = this;
            demo.Show();
        }

        private void VersionButton_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow2 about = new AboutWindow2();
            about.Owner = this;
            about.ShowDialog();
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            SystemLauncher.ShowAboutWindow();
        }
    }
}
