/*
 * Builds HistoryDescriptor values from a configuration-tree node or a change entry, and returns
 * null when the revision info is missing or has no positive item id. HistoryDescriptor is an
 * immutable set of repository, path, item id, revision id and directory flag. Its equality and
 * hash are overridden so that it can serve as a dictionary key, as HistoryRetriever uses it.
 */
using Codice.Client.BaseCommands;
using Codice.Client.Common.GameUI;

namespace GluonGui.WorkspaceWindow.Views.Details.History
{
    public class BuildHistoryDescriptor
    {
        public static HistoryDescriptor FromConfigurationTreeNode(
            ConfigurationTreeNode configTreeNode, string path)
        {
            // Callers must handle a null result, which means the node's revision has no history to
            // show.
            if (!HasHistory(configTreeNode.RevInfo))
                return null;

            // The path comes from the caller rather than from the node, so the same node can be
            // described under whatever path the view shows.
            return new HistoryDescriptor(
                configTreeNode.RepSpec, 
                path, 
                configTreeNode.RevInfo.ItemId, 
                configTreeNode.RevInfo.Id,
                configTreeNode.IsDirectory);
        }

        public static HistoryDescriptor FromChangeInfo(ChangeInfo changeInfo)
        {
            if (!HasHistory(changeInfo.RevInfo))
                return null;

            return new HistoryDescriptor(
                changeInfo.RepositorySpec, 
                changeInfo.Path, 
                changeInfo.RevInfo.ItemId,
                changeInfo.RevInfo.Id,
                changeInfo.IsDirectory);
        }

        /// <summary>
        /// An item id of zero or below counts as no history, so revision info with ItemId 0 yields
        /// false even though it is not null.
        /// </summary>
        static bool HasHistory(Codice.CM.Common.RevisionInfo revInfo)
        {
            return 
                (revInfo != null) && 
                (revInfo.ItemId > 0);
        }
    }

    public class HistoryDescriptor
    {
        public bool IsDirectory
        {
            get { return mIsDirectory; }
        }

        public long ItemId
        {
            get { return mItemId; }
        }

        public long RevId
        {
            get { return mRevId; }
        }

        public string Path
        {
            get { return mPath; }
        }

        public Codice.CM.Common.RepositorySpec RepSpec
        {
            get { return mRepSpec; }
        }

        public HistoryDescriptor(
            Codice.CM.Common.RepositorySpec repSpec,
            string path,
            long itemId,
            long revId,
            bool isDirectory)
        {
            mRepSpec = repSpec;
            mPath = path;
            mItemId = itemId;
            mRevId = revId;
            mIsDirectory = isDirectory;
        }

        /// <summary>
        /// Equal descriptors always share ItemId and RevId, so their hashes match. Pairs with the
        /// same sum, such as (3,5) and (5,3), share a hash, and Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return (ItemId + RevId).GetHashCode();
        }

        /// <summary>
        /// IsDirectory takes no part in equality, so two descriptors that differ only in that flag
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is HistoryDescriptor))
                return false;

            HistoryDescriptor hist = obj as HistoryDescriptor;

            if (ItemId != hist.ItemId)
                return false;

            if (RevId != hist.RevId)
                return false;

            if (Path != hist.Path)
                return false;

            // When this descriptor's RepSpec is null, repositories are not compared and any
            // RepSpec on the other side is accepted.
            if (RepSpec != null)
                if (!RepSpec.Equals(hist.RepSpec))
                    return false;

            return true;
        }

        bool mIsDirectory;

        long mItemId;
        long mRevId;

        string mPath;
        Codice.CM.Common.RepositorySpec mRepSpec;
    }
}
