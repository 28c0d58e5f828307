// Stand-in for CachedStatusSearcher of the client core (Codice.Client.GameUI.Status): the Gluon status of the items of a
// workspace: a loaded item is out of date when the head of the branch has another revision of it, changed when written
// on disk after its revision, not on disk when missing; a private item is ignored when the ignore rules say so.
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Utils;

namespace Codice.Client.GameUI.Status
{
    public class CachedStatusSearcher
    {
        public LocalConfigurationNodeStatus GetStatus(ConfigurationTreeNode node)
        {
            PrivateConfigurationTreeNode privateNode = node as PrivateConfigurationTreeNode;

            if (privateNode != null)
            {
                if (mIgnoredFilesFilter == null ||
                    !mIgnoredFilesFilter.IsIgnored(Path.Combine(privateNode.ParentPath, privateNode.Name)))
                    return null;

                LocalConfigurationNodeStatus ignored = new LocalConfigurationNodeStatus();
                ignored.IsIgnored = true;
                return ignored;
            }

            if (node.RevInfo == null)
                return null;

            LocalConfigurationNodeStatus result;
            mStatusByItem.TryGetValue(node.RevInfo.ItemId, out result);
            return result;
        }

        public static CachedStatusSearcher Build(WorkspaceInfo wkInfo, ConfigurationTreeNode cpTree, ConfigurationTreeNode localTree, StatusChangedCache statusChangedCache, bool bSkipPrivate, FsReader fsReader, WkIgnoredFilesFilter ignoredFilesFilter, CancelToken cancelToken)
        {
            Dictionary<long, long> headRevisions = new Dictionary<long, long>();
            CollectRevisions(cpTree, headRevisions);

            CachedStatusSearcher result = new CachedStatusSearcher();
            result.mIgnoredFilesFilter = bSkipPrivate ? null : ignoredFilesFilter;
            result.FillStatus(wkInfo.ClientPath, localTree, headRevisions, cancelToken);
            return result;
        }

        static void CollectRevisions(ConfigurationTreeNode node, Dictionary<long, long> revisions)
        {
            revisions[node.RevInfo.ItemId] = node.RevInfo.Id;

            if (!node.HasChildren)
                return;

            foreach (ConfigurationTreeNode child in node.Children)
                CollectRevisions(child, revisions);
        }

        void FillStatus(
            string path, ConfigurationTreeNode node, Dictionary<long, long> headRevisions, CancelToken cancelToken)
        {
            if (cancelToken.IsCancelled())
                return;

            long headRevisionId;
            LocalConfigurationNodeStatus status = new LocalConfigurationNodeStatus();
            status.IsCheckedOut = node.RevInfo.CheckedOut;
            status.IsDeletedOnServer = !headRevisions.TryGetValue(node.RevInfo.ItemId, out headRevisionId);
            status.IsOutOfDate = !status.IsDeletedOnServer && headRevisionId != node.RevInfo.Id;
            status.IsNotOnDisk = !File.Exists(path) && !Directory.Exists(path);
            status.IsChanged = ConfigurationTreeNodeChangedStatus.IsChanged(node, path, false);
            mStatusByItem[node.RevInfo.ItemId] = status;

            if (!node.HasChildren)
                return;

            foreach (ConfigurationTreeNode child in node.Children)
                FillStatus(Path.Combine(path, child.Name), child, headRevisions, cancelToken);
        }

        WkIgnoredFilesFilter mIgnoredFilesFilter;

        readonly Dictionary<long, LocalConfigurationNodeStatus> mStatusByItem =
            new Dictionary<long, LocalConfigurationNodeStatus>();
    }
}
