// Stand-in for DiffToolData of the client core (Codice.Client.Common): a diff tool of client.conf.
namespace Codice.Client.Common
{
    public class DiffToolData : ToolData
    {
    }
}
