// Stand-in for IGlobalConfig of the client core (Codice.Client.BaseCommands.Config), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Config
{
    public interface IGlobalConfig
    {
        string GetGlobalConfigFileNameForRepository(
            RepositorySpec repSpec, string subFolder, string fileName, bool refresh);

        string GetGlobalConfigFileNameForWorkspace(
            WorkspaceInfo wkInfo, string subFolder, string fileName, bool refresh);
    }
}
