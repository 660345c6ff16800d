using System.IO;
using UsabilityStudio.Data_Classes;

namespace UsabilityStudio.ServiceClasses
{
    public class SessionService
    {
        /// <summary>
        /// Writes the session to the database: a new session is inserted, a known one updated.
        /// </summary>
        public static bool SaveSession(Session session)
        {
            if (session.id == 0) return ProjectRepository.InsertSession(session) != null;
            return ProjectRepository.UpdateSession(session);
        }

        /// <summary>
        /// Sets the paths of the session's media in its folder; a preview shows only once its
        /// file exists.
        /// </summary>
        public static void LoadMedia(Session session)
        {
            string folder = ProjectRepository.SessionFolderPath(session);
            session.objectiveScreenPath = folder + "objective.avi";
            session.assigmentScreenPath = folder + "assigment.avi";
            session.objectiveVoiceRecFn = folder + "objective.wav";
            session.assigmentVoiceRecFn = folder + "assigment.wav";
            session.objectiveScreenPreview = folder + "objective.png";
            session.assigmentScreenPreview = folder + "assigment.png";
            session.previewScreen = File.Exists(session.objectiveScreenPreview) ? session.objectiveScreenPreview : "";
            session.previewCamera = File.Exists(session.assigmentScreenPreview) ? session.assigmentScreenPreview : "";
        }

        /// <summary>
        /// Takes the session's duration, in seconds, from its screen recording when there is one.
        /// </summary>
        public static void LoadStatistics(Session session)
        {
            if (!File.Exists(session.objectiveScreenPath)) return;
            AviFile recording = new AviFile();
            AviFile.ExtractFrameData data = recording.extractFrameBegin(session.objectiveScreenPath);
            if (!data.isReady) return;
            if (data.frameRate > 0) session.duration = data.FrameCount / data.frameRate;
            recording.extractFrameEnd(data);
        }
    }
}
