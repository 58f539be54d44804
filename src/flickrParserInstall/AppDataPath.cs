/*
 * Returns a fixed subfolder path under the current user's roaming application data folder.
 */
using System;
using System.IO;

namespace flickrParserInstall
{
    class AppDataPath
    {
        public static string BaseDir()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "500PXLightning");
        }
    }
}
