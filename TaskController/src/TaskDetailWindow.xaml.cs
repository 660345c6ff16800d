/*
 * Detail window whose font-size slider is set from the application's shared Storage preferences on
 * load. When the window closes, the slider value is written back and saved to disk.
 */
using System.Windows;
using System.Windows.Controls;

namespace TaskController
{
    public partial class TaskDetailWindow : Window
    {
        public App CurrentApp => (App)Application.Current;

        public TaskDetailWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void FontSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FontSizeSlider.Value = CurrentApp.Storage.expandWindowFontSize;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Close() from the close button also raises Closing, so the slider value is stored and
            // saved here.
            CurrentApp.Storage.expandWindowFontSize = FontSizeSlider.Value;
            CurrentApp.Storage.save();
        }
    }
}
