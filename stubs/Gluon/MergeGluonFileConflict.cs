// Stand-in for MergeGluonFileConflict of the client core (Gluon): merges the branch head's revision of a text file
// into the workspace's changed copy (an automatic 3-way merge on the loaded revision); the workspace then has the
// head's revision loaded. A binary file or a merge with conflicts is left as it is.
using System.IO;
using System.Text;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Merge;
using Codice.CM.Common;
using Codice.CM.Common.Partial;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;

namespace Gluon
{
    public static class MergeGluonFileConflict
    {
        public static bool Merge(
            WorkspaceInfo wkInfo, MergeContributorType contributorType, GluonFileConflict fileConflict,
            string workspaceItem, FileTypeChecker fileTypeChecker, IToolLauncher xMergeLauncher)
        {
            if (fileTypeChecker.IsBinary(workspaceItem, Path.GetFileName(workspaceItem),
                    Path.GetExtension(workspaceItem), false))
                return false;

            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            string result;
            if (!Automatic3WayMerge.TryMerge(
                    Encoding.UTF8.GetString(repository.GetContent(fileConflict.Base.Id)),
                    Encoding.UTF8.GetString(repository.GetContent(fileConflict.Source.Id)),
                    File.ReadAllText(workspaceItem), ComparisonMethodTypes.IgnoreEol, out result))
                return false;

            File.WriteAllText(workspaceItem, result);
            WorkspaceContent.SetPartialRevision(wkInfo, fileConflict.CmPath, fileConflict.Source);
            return true;
        }
    }
}
