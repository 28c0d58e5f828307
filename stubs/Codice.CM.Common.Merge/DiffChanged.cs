// Stand-in for DiffChanged of the client core (Codice.CM.Common.Merge), which is not part of this project.
namespace Codice.CM.Common.Merge
{
    public class DiffChanged : Difference
    {
        public DiffChanged()
        {
        }

        public DiffChanged(
            RevisionInfo revInfo,
            int itemFSProtection,
            string path,
            long parentItemId,
            DiffNodeStatus status,
            RevisionInfo baseRevInfo,
            int baseItemFSProtection)
        {
            RevInfo = revInfo;
            ItemFSProtection = itemFSProtection;
            Path = path;
            ParentItemId = parentItemId;
            Status = status;
            Base = baseRevInfo;
            BaseItemFSProtection = baseItemFSProtection;
        }

        public int ItemFSProtection;
        public long ParentItemId;
        public int BaseItemFSProtection;
    }
}
