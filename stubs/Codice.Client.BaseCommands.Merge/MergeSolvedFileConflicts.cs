// Stand-in for MergeSolvedFileConflicts of the client core (Codice.Client.BaseCommands.Merge), which is not part of this project.
namespace Codice.Client.BaseCommands.Merge
{
    public class MergeSolvedFileConflicts
    {
    }
}
