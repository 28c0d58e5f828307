/*
 * Stores a cloud server as DefaultCloudServer in PlasticGuiConfig and saves that configuration
 * straight away.
 */
namespace PlasticGui.Configuration.CloudEdition
{
    public static class SaveCloudServer
    {
        public static void ToPlasticGuiConfig(string cloudServer)
        {
            PlasticGuiConfig.Get().Configuration.DefaultCloudServer = cloudServer;
            PlasticGuiConfig.Get().Save();
        }
    }
}
