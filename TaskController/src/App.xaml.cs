using System.Windows;
using TaskController.Data_Classes;

namespace TaskController
{
    public partial class App : Application
    {
        public UserPreferences Storage { get; } = new UserPreferences();

        /// <summary>
        /// Loads the stored preferences, then shows the task: the first command-line argument is
        /// the header, the second the task text.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Storage.load();
            TaskDetailWindow window = new TaskDetailWindow();
            if (e.Args.Length > 0) window.HeaderText.Text = e.Args[0];
            if (e.Args.Length > 1) window.textTaskName.Text = e.Args[1];
            window.Show();
        }
    }
}
