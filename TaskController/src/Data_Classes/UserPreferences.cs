/*
 * Holds the expand-window font size and persists it as JSON in a tc.dat file under an application
 * data folder. save serializes the whole object, while load reads the file into a temporary
 * instance and copies values onto this one.
 */
using System;
using System.IO;
using Newtonsoft.Json;

using SketchmanStudio;

namespace TaskController.Data_Classes
{
    public class UserPreferences
    {
        private string _L(string text)
        {
            return text;
        }

        public double expandWindowFontSize { get; set; }

        public UserPreferences()
        {
            // 14 stays in effect when no file exists or loading fails.
            expandWindowFontSize = 14;
        }

        public void save()
        {
            File.WriteAllText(AppFolders.GetDataPath(StringTable.__ds("M9zx1AhvHh/aqy0pyo+uw/K/JURapFTw")) + @"tc.dat", JsonConvert.SerializeObject(this));
        }

        public void load()
        {
            try
            {
                string jsonPath = AppFolders.GetDataPath(StringTable.__ds("M9zx1AhvHh/aqy0pyo+uw/K/JURapFTw")) + @"tc.dat";
                if (File.Exists(jsonPath))
                {
                    UserPreferences n = JsonConvert.DeserializeObject<UserPreferences>(File.ReadAllText(jsonPath));
                    // Only this property is copied back, so any new persisted property needs its
                    // own line here.
                    expandWindowFontSize = n.expandWindowFontSize;
                }

            }
            catch(Exception)
            {

            }
        }
    }
}
