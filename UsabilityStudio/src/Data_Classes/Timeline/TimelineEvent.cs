namespace UsabilityStudio.Data_Classes.Timeline
{
    /// <summary>
    /// One moment of the timeline; without an action its dot is hidden.
    /// </summary>
    public class TimelineEvent
    {
        public TimedMouseAction action { set; get; }
    }
}
