// Stand-in for GlobalConfig of the client core (Codice.Client.BaseCommands.Config), which is not part of this project.
namespace Codice.Client.BaseCommands.Config
{
    public class GlobalConfig : IGlobalConfig
    {
        public static readonly GlobalConfig Instance = new GlobalConfig();

    }
}
