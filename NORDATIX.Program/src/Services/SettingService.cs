/*
 * Gathers file-system locations and XML helpers in one place. Paths fall under two roots. The
 * shared program-data folder under the app name is created on demand and holds recents, the user
 * cache, 3D settings and user node packs. The executable's folder holds settings and bundled node
 * packs. The generic methods wrap XmlSerializer for text in memory and for plain files.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace NORDATIX.Program.Services
{
    internal class SettingService
    {
        public static string[] GetLibsPaths()
        {
            // Reads one path per line from the settings folder beside the executable. It throws if
            // that file is missing, since nothing here creates it.
            return File.ReadAllLines(Path.Combine(GetSettingsPath(), Constants.LIBS_PATHS_FILE));
        }

        public static string GetView3DSettingsFile() 
        { 
            var filePath = Path.Combine(GetProgramDataFolder(), Constants.VIEW3D_SETTINGS_PATHS_FILE);
            if (!File.Exists(filePath))
            {
                // Creates an empty file on first use so callers can open it directly; the using
                // disposes the FileStream that File.Create returns.
                using (File.Create(filePath)) { }
            }
            return filePath;
        }

        public static string GetRecentsFilePath()
        {
            // Only builds the path; ProjectService creates the file.
            return Path.Combine(GetProgramDataFolder(), Constants.RECENT_PROJECTS_PATHS_FILE);
        }

        public static string GetUserFromCache()
        {
            // Returns the path of the cached-login file, not a user; UserService writes and clears
            // it.
            return Path.Combine(GetProgramDataFolder(), Constants.USER_SET_FILE);
        }

        private static string GetSettingsPath()
        {
            return Path.Combine(GetAppFolder(), Constants.FOLDER_SETTINGS_NAME);
        }

        public static string GetNodePacksPath(string nodeFolder)
        {
            return Path.Combine(GetAppFolder(), nodeFolder);
        }

        public static string GetUserNodePacksPath()
        {
            // Created on every call; CreateDirectory does nothing when the folder already exists.
            var folder = $"{GetProgramDataFolder()}\\{Constants.FOLDER_TO_USERS_NODES}";
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetUserNodeFromScriptsPath()
        {
            var folder = $"{GetProgramDataFolder()}\\{Constants.FOLDER_TO_USERS_NODES_SCRIPTS}";
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Serialize<T>(T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes plain, unencrypted XML, unlike SecurityService.SerializeAndEncrypt.
        /// </summary>
        public static void SerializeAndSave<T>(string pathToFileSaving, T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                var text = writer.ToString();
                File.WriteAllText(pathToFileSaving, text);
            }
        }

        public static T Deserialize<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            var reader = new StringReader(xml);
            // XmlSerializer throws InvalidOperationException when the text is not valid XML for T.
            return (T)serializer.Deserialize(reader);
        }

        private static string GetProgramDataFolder()
        {
            // CommonApplicationData is shared by every account on the machine, so all users see
            // these files.
            var dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + Constants.APP_NAME;
            Directory.CreateDirectory(dataFolder);
            return dataFolder;
        }

        private static string GetAppFolder()
        {
            // Directory that holds the running assembly file.
            return Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
        }
    }
}
