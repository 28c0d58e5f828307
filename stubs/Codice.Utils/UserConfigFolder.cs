// Stand-in for the product's client core (Codice.Utils): the user's configuration folder,
// ~/.plastic4, or the folder named by PLASTIC_CONFIG_FOLDER.
using System;
using System.IO;

namespace Codice.Utils
{
    public static class UserConfigFolder
    {
        public static string GetFolder()
        {
            string folder = Environment.GetEnvironmentVariable("PLASTIC_CONFIG_FOLDER");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".plastic4");

            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetConfigFile(string fileName)
        {
            return Path.Combine(GetFolder(), fileName);
        }

        public static string GetSubFolderFile(string subFolder, string fileName)
        {
            string folder = Path.Combine(GetFolder(), subFolder);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }
    }
}
