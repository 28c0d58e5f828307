// Stand-in for LocalConfigurationNodeStatus of the client core (Codice.Client.GameUI.Status), which is not part of this project.
namespace Codice.Client.GameUI.Status
{
    public class LocalConfigurationNodeStatus
    {
    }
}
