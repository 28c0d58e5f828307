// Stand-in for WorkspaceConfigurationNode of the client core (Codice.Client.Common.Config), which is not part of this project.
namespace Codice.Client.Common.Config
{
    public class WorkspaceConfigurationNode
    {
    }
}
