// Stand-in for MergeToolData of the client core (Codice.Client.Common): a merge tool of client.conf.
namespace Codice.Client.Common
{
    public class MergeToolData : ToolData
    {
    }
}
