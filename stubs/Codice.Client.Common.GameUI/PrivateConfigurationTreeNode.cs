// Stand-in for PrivateConfigurationTreeNode of the client core (Codice.Client.Common.GameUI), which is not part of this project.
namespace Codice.Client.Common.GameUI
{
    public class PrivateConfigurationTreeNode : ConfigurationTreeNode
    {
    }
}
