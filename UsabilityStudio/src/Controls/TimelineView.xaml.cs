/*
 * Renders a horizontal strip with one TimelineMarker per TimelineEvent in the DataContext list. It
 * rebuilds only when update is called.
 */
using UsabilityStudio.Data_Classes.Timeline;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace UsabilityStudio.Controls
{
    /// <summary>
    /// Interaction logic for TimelineView.xaml
    /// </summary>
    public partial class TimelineView : UserControl
    {
        public TimelineView()
        {
            InitializeComponent();
        }

        public void update()
        {
            // The DataContext must be a List<TimelineEvent>. Any other type makes this cast throw.
            List<TimelineEvent> markers = (List<TimelineEvent>)this.DataContext;
            timelinePanel.Children.Clear();
            // Each event gets 5 units of width, so 40 events make the panel 200 wide.
            timelinePanel.Width = markers.Count() * 5;

            foreach (TimelineEvent t in markers)
            {
                TimelineMarker ellipse = new TimelineMarker();
                // A marker with no action is still added, so its slot and the spacing are kept,
                // but its marker element is collapsed.
                if (t.action == null)
                    ellipse.marker.Visibility = Visibility.Collapsed;

                timelinePanel.Children.Add(ellipse);
            }


        }
    }
}
