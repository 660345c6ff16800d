/*
 * A custom title-bar button strip for a host window. Minimize, Maximize and Restore set the
 * WindowState of the Window property directly. Close only raises WindowClosing and leaves the
 * closing to subscribers. The windowState property drives the Maximize/Restore swap and a margin
 * on the window's root Grid through changeState, so that property has to follow the real window
 * state for the buttons to match. WindowTitle fills these properties on its Loaded event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

namespace UsabilityStudio.Controls.Parts
{
    /// <summary>
    /// UserControl for rendering windows system buttons
    /// Call WindowClosing event for do closing operation
    /// </summary>
    public partial class WindowSystemButtons : UserControl
    {
        public event EventHandler WindowClosing;
        public WindowSystemButtons()
        {
            InitializeComponent();
            // Bindings in the control's XAML that have no explicit source resolve against this
            // control's own dependency properties.
            this.DataContext = this;
        }

        public static readonly DependencyProperty WindowProperty = DependencyProperty.Register("Window", typeof(Window), typeof(WindowSystemButtons), new PropertyMetadata(null));
        public Window Window
        {
            get { return (Window)GetValue(WindowProperty); }
            set { SetValue(WindowProperty, value); }
        }

        public static readonly DependencyProperty MinimizeButtonProperty = DependencyProperty.Register("MinimizeButton", typeof(bool), typeof(WindowSystemButtons), new PropertyMetadata(true));
        public bool MinimizeButton
        {
            get { return (bool)GetValue(MinimizeButtonProperty); }
            set { SetValue(MinimizeButtonProperty, value); }
        }

        public static readonly DependencyProperty ResizeButtonProperty = DependencyProperty.Register("ResizeButton", typeof(bool), typeof(WindowSystemButtons), new PropertyMetadata(true));
        public bool ResizeButton
        {
            get { return (bool)GetValue(ResizeButtonProperty); }
            set { SetValue(ResizeButtonProperty, value); }
        }

        /// <summary>
        /// Setting this property runs changeState through the change callback. Like any dependency
        /// property, assigning the value it already holds does not run the callback.
        /// </summary>
        public static readonly DependencyProperty windowStateProperty = DependencyProperty.Register("windowState", typeof(WindowState), typeof(WindowSystemButtons), new PropertyMetadata(WindowState.Normal, WindowStateChanged));
        public WindowState windowState
        {
            get { return (WindowState)GetValue(windowStateProperty); }
            set { SetValue(windowStateProperty, value); }
        }
        private static void WindowStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WindowSystemButtons current = sender as WindowSystemButtons;
            current.changeState((WindowState)e.NewValue);
        }

        /// <summary>
        /// Does nothing unless ResizeButton is true. Maximized shows Restore in place of Maximize
        /// and gives the window's root Grid a 7-unit margin on every side. Normal reverses both.
        /// Minimized leaves everything as it is. Window must already be set, because its Content is
        /// read. A root that is not a Grid only skips the margin.
        /// </summary>
        public void changeState(WindowState newState)
        {
            if (ResizeButton)
            {
                if (newState == WindowState.Maximized)
                {
                    buttonMaximize.Visibility = Visibility.Collapsed;
                    buttonRestore.Visibility = Visibility.Visible;
                    var grid = Window.Content as Grid;
                    if (grid != null) grid.Margin = new Thickness(7, 7, 7, 7);
                }
                else if (newState == WindowState.Normal)
                {
                    buttonMaximize.Visibility = Visibility.Visible;
                    buttonRestore.Visibility = Visibility.Collapsed;
                    var grid = Window.Content as Grid;
                    if (grid != null) grid.Margin = new Thickness(0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// These three handlers change only the host window's state. The button swap happens only
        /// when windowState is assigned, not as a result of these calls.
        /// </summary>
        private void buttonMinimize_Click(object sender, RoutedEventArgs e)
        {
            Window.WindowState = WindowState.Minimized;
        }

        private void buttonMaximize_Click(object sender, RoutedEventArgs e)
        {
            Window.WindowState = WindowState.Maximized;
        }

        private void buttonRestore_Click(object sender, RoutedEventArgs e)
        {
            Window.WindowState = WindowState.Normal;
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Window is passed as the sender, so subscribers get the host window rather than this
            // control.
            WindowClosing(Window, new EventArgs());
        }
    }
}
