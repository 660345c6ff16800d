/*
 * Visual for one timeline event. TimelineView hides its marker element for events without an
 * action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UsabilityStudio.Controls
{
    /// <summary>
    /// Interaction logic for TimelineMarker.xaml
    /// </summary>
    public partial class TimelineMarker : UserControl
    {
        public TimelineMarker()
        {
            InitializeComponent();
        }
    }
}
