/*
 * A title bar that shows Title and hosts a WindowSystemButtons named SystemButtons. It mirrors
 * that control's settings as SysButtons* properties. On Loaded the mirrored values are copied into
 * SystemButtons. Later changes are forwarded only for the window state. Close clicks bubble out
 * through this control's own WindowClosing event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

namespace UsabilityStudio.Controls.Parts
{
    // base logic in WindowSystemButtons

    /// <summary>
    /// Interaction logic for WindowTitle.xaml
    /// </summary>
    public partial class WindowTitle : UserControl
    {
        /// <summary>
        /// Raised again from the inner buttons' WindowClosing, with the same sender and arguments.
        /// </summary>
        public event EventHandler WindowClosing;

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(WindowTitle), new PropertyMetadata(""));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Read only once, in UserControl_Loaded. Changing it after load does not reach
        /// SystemButtons. The same holds for the two button flags below.
        /// </summary>
        public static readonly DependencyProperty SysButtonsWindowProperty = DependencyProperty.Register("SysButtonsWindow", typeof(Window), typeof(WindowTitle), new PropertyMetadata(null));
        public Window SysButtonsWindow
        {
            get { return (Window)GetValue(SysButtonsWindowProperty); }
            set { SetValue(SysButtonsWindowProperty, value); }
        }

        public static readonly DependencyProperty SysButtonsMinimizeButtonProperty = DependencyProperty.Register("SysButtonsMinimizeButton", typeof(bool), typeof(WindowTitle), new PropertyMetadata(true));
        public bool SysButtonsMinimizeButton
        {
            get { return (bool)GetValue(SysButtonsMinimizeButtonProperty); }
            set { SetValue(SysButtonsMinimizeButtonProperty, value); }
        }

        public static readonly DependencyProperty SysButtonsResizeButtonProperty = DependencyProperty.Register("SysButtonsResizeButton", typeof(bool), typeof(WindowTitle), new PropertyMetadata(true));
        public bool SysButtonsResizeButton
        {
            get { return (bool)GetValue(SysButtonsResizeButtonProperty); }
            set { SetValue(SysButtonsResizeButtonProperty, value); }
        }

        public static readonly DependencyProperty SysButtonsWindowStateProperty = DependencyProperty.Register("SysButtonsWindowState", typeof(WindowState), typeof(WindowTitle), new PropertyMetadata(WindowState.Normal, WindowStateChanged));
        public WindowState SysButtonsWindowState
        {
            get { return (WindowState)GetValue(SysButtonsWindowStateProperty); }
            set { SetValue(SysButtonsWindowStateProperty, value); }
        }
        /// <summary>
        /// Unlike the others, state changes after Loaded are forwarded at once, so the
        /// Maximize/Restore swap follows this property. A state set earlier is forwarded by Loaded,
        /// once Window is set.
        /// </summary>
        private static void WindowStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WindowTitle current = sender as WindowTitle;
            if (current.IsLoaded) current.SystemButtons.windowState = (WindowState)e.NewValue;
        }

        public WindowTitle()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// The sender here is the host window, not the inner button control.
        /// </summary>
        private void WindowSystemButtons_WindowClosing(object sender, EventArgs e)
        {
            WindowClosing(sender,e);
        }

        /// <summary>
        /// The order matters. Window and ResizeButton are assigned before windowState, because
        /// assigning windowState can run changeState, which reads both. For example, with
        /// SysButtonsWindowState Maximized, the last line swaps in Restore and sets a margin of 7
        /// on the window's root Grid. Normal equals the default, so it triggers nothing and the
        /// XAML's initial button visibility stays.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SystemButtons.Window = SysButtonsWindow;
            SystemButtons.MinimizeButton = SysButtonsMinimizeButton;
            SystemButtons.ResizeButton = SysButtonsResizeButton;
            SystemButtons.windowState = SysButtonsWindowState;
        }
    }
}
