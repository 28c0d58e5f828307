// Stand-in for ExtensionConfigurationLoader of the client core (Codice.Client.BaseCommands.IssueTracker), which is not part of this project.
using System;

namespace Codice.Client.BaseCommands.IssueTracker
{
    public class ExtensionConfigurationLoader
    {
        public string GetExtensionDllFullPath()
        {
            throw new NotSupportedException("GetExtensionDllFullPath is not stood in");
        }
    }
}
