/*
 * Startup fills app state before any window opens: settings come from the config file, the catalog
 * is seeded and saved, and all projects go into the shared UpdateState.ProcessHandles.allProjects
 * list. An unlicensed copy then sees the activation dialog modally before the main window is
 * built.
 */
using System.Windows;
using SketchmanStudio;
using UsabilityStudio.Classes;
using UsabilityStudio.Data_Classes;
using UsabilityStudio.ServiceClasses;
using UsabilityStudio.Windows;

namespace UsabilityStudio
{
    public partial class App : Application
    {
        public Database database { get; } = new Database();
        /// <summary>
        /// Has a setter because startup replaces the defaults with the loaded file.
        /// </summary>
        public CodecSettings settings { get; set; } = new CodecSettings();
        public Preferences preferences { get; } = new Preferences();

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The activation dialog may close before the main window exists, so the app ends only
            // with the main window.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            AppPaths.initPaths();
            settings = CodecSettings.Load(AppPaths.ConfigFilePath);
            ProjectRepository.SeedDefaultCatalog();
            ProjectRepository.SaveSettingsFile(database);
            UpdateState.ProcessHandles.allProjects = ProjectRepository.LoadProjects();
            UpdateChecker.CheckForUpdate();
            if (!UpdateState.ProcessHandles.IsLicensed())
            {
                ActivationWindow activation = new ActivationWindow();
                activation.ShowDialog();
            }
            // Window1's constructor lists sessions from allProjects, so the projects must be
            // loaded before this line.
            MainWindow = new Window1();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();
        }
    }
}
