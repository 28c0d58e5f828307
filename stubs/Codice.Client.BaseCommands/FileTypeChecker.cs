// Stand-in for FileTypeChecker of the client core (Codice.Client.BaseCommands), which is not part of this project.
using Codice.CM.Common;
using Codice.Client.BaseCommands.Config;

namespace Codice.Client.BaseCommands
{
    public class FileTypeChecker
    {
        public FileTypeChecker(IGlobalConfig globalConfig, WorkspaceInfo wkInfo, bool bUseFileExtension)
        {
        }
    }
}
