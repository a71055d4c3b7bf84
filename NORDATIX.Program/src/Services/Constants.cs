/*
 * Holds compile-time settings shared across the program: the server address, file names and
 * extensions for projects and settings, folders for node packs and user libraries, names used in
 * generated code, node layout offsets and UI colors. Every member is const, so each value is built
 * into its uses at compile time, and a change takes effect only after a rebuild.
 */
namespace NORDATIX.Program.Services
{
    internal class Constants
    {
        /// <summary>
        /// HOST ends with a slash because URLs are built by appending paths directly, as in
        /// GetActualVersion.
        /// </summary>
        public const string HOST = "https://app-portal.example/";
        public const string APP_NAME = "NORDATIX";
        public const int AUTHOR_DEFAULT_ID = 1;
        public const string AUTHOR_NAME = "Sample Author";
        public const string PATH_TO_INNER_NODES = "NodePacks";
        public const string FOLDER_TO_USERS_NODES = "framework4.8/libs";
        public const string FOLDER_TO_USERS_NODES_SCRIPTS = "framework4.8/scripts";
        public const string MANIFEST_PATTERN = "*.nodeitem";
        public const string VIEW_COMMON_FOLDER_NAME = "Общие";
        public const string VIEW_SCRIPTS_FOLDER_NAME = "SCRIPTS";
        /// <summary>
        /// FILE_FORMAT has no dot and is compared with lower-cased extensions in OpenDropProject,
        /// so it must stay lower case. FILE_FORMAT_PATTERN is the same extension as a search
        /// pattern, and the two must change together.
        /// </summary>
        public const string FILE_FORMAT = "nvproj";
        public const string FILE_FORMAT_PATTERN = "*.nvproj";
        public const string FILE_SECRETE = "secrete";
        public const string USER_SECRETE = "secrete_user";
        public const string RECENT_PROJECTS_PATHS_FILE = "recentsfiles.txt";
        public const string USER_SET_FILE = "userset.txt";
        public const string LIBS_PATHS_FILE = "libs_path.txt";
        public const string VIEW3D_SETTINGS_PATHS_FILE = "view3Dset.txt";
        public const string FOLDER_SETTINGS_NAME = "Settings";
        public const float CONVERT_NUM_VALUE = 304.8f;
        public const string Code_ContextName = "Context";
        public const string Code_Inputs = "Inputs";
        public const string Code_Result = "Result";
        public const string Code_Console = "Console";
        public const string Code_CAD = "CAD";
        public const string Code_Console_StartStr = "...консоль...";
        public const string Code_Succeeded = "Все ок";
        public const string CodeView_Open = "Открыть";
        public const double NODE_START_POSITION_TOP = 20d;
        public const double NODE_START_POSITION_LEFT = 20d;
        //Это отступ от центра ноды
        public const double LEFT_OFFSET_BY_NODE_HALF_WIDTH = 100d;
        public const double LEFT_OFFSET_BY_NODE_HEIGHT = 50d;
        public const int HIDE_COST = 100;

        public const string NANOCAD_START_NORDATIX = "StartNORDATIX";

        /// <summary>
        /// О программе
        /// </summary>
        public const string NANOCAD_ABOUT_NORDATIX = "AboutNORDATIX";

        public const string COLOR_DARK_BLUE = "#364B60";
        public const string COLOR_BLUE = "#C7D5E2";
        public const string COLOR_LIGHT_GREEN = "#BDD4CE";
    }
}
