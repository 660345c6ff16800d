using Newtonsoft.Json;
using System;
using System.IO;

namespace UsabilityStudio.Data_Classes
{
    /// <summary>
    /// The app's settings: where projects live and the recording devices last chosen. Stored as
    /// JSON in the app's config file.
    /// </summary>
    public class CodecSettings
    {
        public string PathForProjects { set; get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Usability Studio") + Path.DirectorySeparatorChar;
        public string PrimaryVideoDevice { set; get; }
        public string SecondaryVideoDevice { set; get; }
        public string PrimaryAudioDevice { set; get; }
        public string SecondaryAudioDevice { set; get; }
        public string VideoCompressor { set; get; }

        /// <summary>
        /// The settings stored at path; the defaults when there is no file or it can't be read.
        /// </summary>
        public static CodecSettings Load(string path)
        {
            try
            {
                if (File.Exists(path)) return JsonConvert.DeserializeObject<CodecSettings>(File.ReadAllText(path)) ?? new CodecSettings();
            }
            catch (Exception)
            {
            }
            return new CodecSettings();
        }

        public void Save(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
