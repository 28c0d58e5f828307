// Stand-in for ExplainMergeSourceInfo of the client core (Codice.Client.Commands.Merge), which is not part of this project.
namespace Codice.Client.Commands.Merge
{
    public class ExplainMergeSourceInfo
    {
    }
}
