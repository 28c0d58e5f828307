// Stand-in for ConfigFileLocation of the client core (Codice.Utils): where a configuration file of the user lives.
namespace Codice.Utils
{
    public static class ConfigFileLocation
    {
        public static string GetConfigFilePath(string fileName)
        {
            return UserConfigFolder.GetConfigFile(fileName);
        }
    }
}
