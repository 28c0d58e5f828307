// Stand-in for ConfigurationUpdatedItems of the client core (Codice.Client.GameUI.Update): the items a Gluon
// configuration loaded and unloaded.
using System.Collections.Generic;

namespace Codice.Client.GameUI.Update
{
    public class ConfigurationUpdatedItems
    {
        public List<string> LoadedItems = new List<string>();
        public List<string> UnloadedItems = new List<string>();
    }
}
