using System.Collections.Generic;

namespace UsabilityStudio.Data_Classes
{
    /// <summary>
    /// A project of the folder-based model: its sessions live in folders below its own.
    /// </summary>
    public class USProject
    {
        public int projectId { set; get; }
        public string projectName { set; get; }
        public string projectDescription { set; get; }
        /// <summary>
        /// The project's folder under PathForProjects, named after its id.
        /// </summary>
        public string folderName => projectId.ToString();
        public List<USSession> sessions { set; get; } = new List<USSession>();
    }

    public class USSession
    {
        public int Id { set; get; }
        public string Name { set; get; }
        public double Duration { set; get; }
        public double MiddleValue { set; get; }
        public string Description { set; get; }
        /// <summary>
        /// The session's folder inside its project's folder, named after its id.
        /// </summary>
        public string folderName => Id.ToString();
        public List<USTask> Tasks { set; get; } = new List<USTask>();
    }

    public class USTask
    {
        public int Id { set; get; }
        public int TestId { set; get; }
        public int Number { set; get; }
        public string Description { set; get; }
    }
}
