// Stand-in for ClientDiff of the client core (Codice.Client.Commands), which is not part of this project.
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.Client.Commands
{
    /// <summary>
    /// Change builds a new object from ItemId and RepId on every read.
    /// </summary>
    public class ClientDiff
    {
        public Difference Diff;

        public MountPointWithPath Mount;

        public ItemMergeInfo ItemMerge;

        public bool HasRelatedMerges()
        {
            return ItemMerge != null && ItemMerge.Merges.Count > 0;
        }

        public RepId RepId;

        public long ChangesetId = -1;

        public long DstChangesetId = -1;

        public long ItemId
        {
            get { return Diff.ItemId; }
        }

        public ClientDiffChange Change
        {
            get { return new ClientDiffChange { RepItem = new RepObjectInfo { Id = ItemId, RepId = RepId } }; }
        }

    }
}
