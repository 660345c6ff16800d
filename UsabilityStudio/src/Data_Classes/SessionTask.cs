/*
 * Holds one task of a session: its own, project and session ids, text, optional start and end
 * times, duration, position and mark, with no logic.
 */
using System;

namespace UsabilityStudio.Data_Classes
{
    public class SessionTask
    {
        public int id { set; get; }
        public int projectId { set; get; }
        public int sessionId { set; get; }
        public string name { set; get; }
        public string description { set; get; }
        public DateTime? dateTimeStart { set; get; }
        public DateTime? dateTimeEnd { set; get; }
        public double duration { set; get; }
        public int position { set; get; }
        public double mark { set; get; }
    }
}
