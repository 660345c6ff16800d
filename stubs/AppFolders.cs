// Stand-in for the maker's folder helpers (outside code that can't be had), written from its
// callers: the program's data, user and cache folders, and the file moves it does in them.
using System;
using System.IO;

namespace SketchmanStudio
{
    public static class AppFolders
    {
        /// <summary>
        /// Machine-wide data folder of the application; not created here.
        /// </summary>
        public static string GetCommonDataFolder(string appName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName);
        }

        /// <summary>
        /// Per-user data folder of the application; not created here.
        /// </summary>
        public static string GetUserDataFolder(string appName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName);
        }

        /// <summary>
        /// Per-user cache folder of the application; not created here.
        /// </summary>
        public static string GetCacheFolder(string appName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName, "Cache");
        }

        /// <summary>
        /// Per-user data folder for the name, created, ending in a separator so that callers can
        /// append a file name.
        /// </summary>
        public static string GetDataPath(string name)
        {
            string path = GetUserDataFolder(name);
            EnsureDirectory(path);
            return path + Path.DirectorySeparatorChar;
        }

        public static void EnsureDirectory(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Moves the file, replacing one at the target, and tells whether the file now stands at
        /// the target.
        /// </summary>
        public static bool MoveFile(string from, string to)
        {
            try
            {
                if (File.Exists(from)) renameAndMove(from, to);
            }
            catch (Exception)
            {
            }
            return File.Exists(to);
        }

        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path)) File.Delete(path);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Moves the file to the target path, replacing a file that stands there.
        /// </summary>
        public static void renameAndMove(string from, string to)
        {
            string folder = Path.GetDirectoryName(to);
            if (!string.IsNullOrEmpty(folder)) EnsureDirectory(folder);
            if (File.Exists(to)) File.Delete(to);
            File.Move(from, to);
        }

        /// <summary>
        /// Removes the temporary files (named ~tmp...) left in the folder.
        /// </summary>
        public static void folderCleanup(string folder)
        {
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "~tmp*")) DeleteFile(file);
        }
    }
}
