// Stand-in for ItemMergeInfo of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public class ItemMergeInfo
    {
        public bool IsMerged;
        public bool IsModifiedOnBranch;
        public bool IsReplaced;
    }
}
