// Stand-in for ConfiguredPath of the client core (Codice.Client.BaseCommands): a path of a partial (Gluon) workspace
// configuration and whether it is to be loaded.
namespace Codice.Client.BaseCommands
{
    public class ConfiguredPath
    {
        public ConfiguredPath(string path, bool bIsChecked)
        {
            Path = path;
            IsChecked = bIsChecked;
        }

        public readonly string Path;
        public readonly bool IsChecked;
    }
}
