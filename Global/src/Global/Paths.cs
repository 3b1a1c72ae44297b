/*
 * Builds folder paths for the program: the application folder from Unity's data path, its Config
 * subfolder, and the table folder held by Globals.
 */
using UnityEngine;

namespace Global
{
    public static class Paths
    {
        public static string s_OptionsFilePath = "Config/options.ui.puo";

        public static string ApplicationPath()
        {
            string appPath = Application.dataPath;

            // Climbs out of the app bundle on macOS and out of the _Data folder on Windows; other
            // platforms keep dataPath unchanged.
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                appPath = appPath + "/../..";
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                appPath = appPath + "/..";
            }
            return appPath;
        }

        public static string ConfigPath()
        {
            return ApplicationPath() + "/Config";
        }

		public static string TablePath()
		{
			return Globals.TablePath;
		}
    }
}
