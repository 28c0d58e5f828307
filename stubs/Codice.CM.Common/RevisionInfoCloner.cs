// Stand-in for RevisionInfoCloner of the client core (Codice.CM.Common): a copy of a revision.
namespace Codice.CM.Common
{
    public static class RevisionInfoCloner
    {
        public static RevisionInfo CloneRevision(RevisionInfo revInfo)
        {
            RevisionInfo result = new RevisionInfo();
            result.Id = revInfo.Id;
            result.GUID = revInfo.GUID;
            result.Owner = revInfo.Owner;
            result.LocalTimeStamp = revInfo.LocalTimeStamp;
            result.Comment = revInfo.Comment;
            result.RepId = revInfo.RepId;
            result.ItemId = revInfo.ItemId;
            result.Changeset = revInfo.Changeset;
            result.BranchId = revInfo.BranchId;
            result.Type = revInfo.Type;
            result.ParentId = revInfo.ParentId;
            result.CheckedOut = revInfo.CheckedOut;
            result.Size = revInfo.Size;
            result.Hash = revInfo.Hash;
            return result;
        }
    }
}
