/*
 * Resolves where the application keeps its folders and files. Three base folders come from
 * SketchmanStudio.AppFolders under the name "Usability Studio", one comes from the running
 * assembly's location, and the config, license, database and resources paths are joined onto
 * those. Every property is recomputed on each read, and initPaths asks AppFolders to ensure the
 * three base folders exist.
 */
namespace UsabilityStudio.ServiceClasses
{
    public class AppPaths
    {
        public static string CommonDataPath =>
            SketchmanStudio.AppFolders.GetCommonDataFolder("Usability Studio");
        
        /// <summary>
        /// Directory of the assembly containing this class, so ResourcesPath and
        /// CombineExecutablePath resolve beside the installed binaries rather than against the
        /// working directory.
        /// </summary>
        public static string ExecutableDirectory =>
            System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        public static string ResourcesPath =>
            System.IO.Path.Combine(ExecutableDirectory, "resources");

        public static string UserDataPath =>
            SketchmanStudio.AppFolders.GetUserDataFolder("Usability Studio");
        
        public static string ConfigFilePath =>
            System.IO.Path.Combine(UserDataPath, "app.conf");

        public static string LicenseFilePath =>
            System.IO.Path.Combine(UserDataPath, "app.lic");

        public static string CachePath =>
            SketchmanStudio.AppFolders.GetCacheFolder("Usability Studio");
        
        public static string DatabasePath =>
            System.IO.Path.Combine(UserDataPath, "UsabilityStudio.db");

        /// <summary>
        /// Any exception from these calls is discarded, so this returns normally even when a folder
        /// was not ensured.
        /// </summary>
        public static void initPaths()
        {
            try
            {
                SketchmanStudio.AppFolders.EnsureDirectory(CommonDataPath);
                SketchmanStudio.AppFolders.EnsureDirectory(UserDataPath);
                SketchmanStudio.AppFolders.EnsureDirectory(CachePath);
            }
            catch
            {
            }
        }

        public static string CombineCommonPath(string fileName) =>
            System.IO.Path.Combine(CommonDataPath, fileName);

        public static string CombineExecutablePath(string fileName) =>
            System.IO.Path.Combine(ExecutableDirectory, fileName);
    }
}
