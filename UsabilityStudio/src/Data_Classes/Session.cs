using System;
using System.Collections.Generic;

namespace UsabilityStudio.Data_Classes
{
    public class Session
    {
        public enum SessionType
        {
            Default = 0,
        }

        public int id { set; get; }
        public string name { set; get; }
        public Workspace parentProject { set; get; }
        public string description { set; get; }
        public SessionType sessionType { set; get; }
        /// <summary>
        /// Length of the recording in seconds.
        /// </summary>
        public int duration { set; get; }
        public DateTime? dateTime { set; get; }
        public string directory { set; get; }
        public List<SessionTask> tasks { set; get; } = new List<SessionTask>();
        public CursorType sessionSettings { set; get; }

        // Media files in the session folder, set by SessionService.LoadMedia.
        public string objectiveScreenPath { set; get; }
        public string assigmentScreenPath { set; get; }
        public string objectiveVoiceRecFn { set; get; }
        public string assigmentVoiceRecFn { set; get; }
        public string objectiveScreenPreview { set; get; }
        public string assigmentScreenPreview { set; get; }
        /// <summary>
        /// The previews shown for the session; empty when none exists yet.
        /// </summary>
        public string previewScreen { set; get; }
        public string previewCamera { set; get; }
    }
}
