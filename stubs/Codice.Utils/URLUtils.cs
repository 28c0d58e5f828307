// Stand-in for URLUtils of the client core (Codice.Utils): unescapes addresses; reads a service address from
// the first line of a file of the configuration folder.
using System;
using System.IO;

namespace Codice.Utils
{
    public class URLUtils
    {
        public static URLUtils Get()
        {
            return mInstance;
        }

        public string UnEscapeUrl(string url)
        {
            return Uri.UnescapeDataString(url);
        }

        public static string GetUrlFromConfigFile(string fileName)
        {
            string file = ConfigFileLocation.GetConfigFilePath(fileName);

            if (!File.Exists(file))
                return null;

            foreach (string line in File.ReadAllLines(file))
            {
                string url = line.Trim();
                if (url.Length > 0 && !url.StartsWith("#"))
                    return url;
            }

            return null;
        }

        static readonly URLUtils mInstance = new URLUtils();
    }
}
