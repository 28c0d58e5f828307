// Stand-in for OutOfDateUpdate of the client core (Codice.Client.GameUI.Update): writes the out-of-date items (but
// the conflicted ones) to disk and loads their revisions item by item; all of the head loaded is the head changeset.
using System;
using System.Collections.Generic;
using System.IO;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.BaseCommands.Triggers;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Update.Partial;

using Codice.CM.Common.Partial;
using Codice.CM.Common.Merge;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.GameUI.Update
{
    public class OutOfDateUpdate
    {
        public OutOfDateUpdate(
            WorkspaceInfo wkInfo,
            IUpdateDownloader downloader,
            PartialUpdateTriggerRunner triggerRunner,
            UpdateProgress progress,
            MergeSolvedFileConflicts solvedFileConflicts,
            IToolLauncher xMergeLauncher)
        {
            mWkInfo = wkInfo;
            mProgress = progress;
        }

        public List<OutOfDateItemsByMount> Run(
            List<OutOfDateItemsByMount> outOfDateItems,
            List<GluonFileConflict> fileConflicts,
            MergeContributorType contributorType)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(mWkInfo);
            HashSet<string> conflicted = new HashSet<string>();
            foreach (GluonFileConflict conflict in fileConflicts)
                conflicted.Add(conflict.CmPath);

            foreach (OutOfDateItemsByMount items in outOfDateItems)
            {
                foreach (Difference diff in items.Moved)
                {
                    DiffMoved moved = (DiffMoved)diff;
                    string srcPath = WorkspaceContent.GetLocalPath(mWkInfo, moved.SrcPath);
                    string dstPath = WorkspaceContent.GetLocalPath(mWkInfo, moved.DstPath);

                    if (File.Exists(srcPath))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(dstPath));
                        File.Move(srcPath, dstPath);
                    }

                    WorkspaceContent.SetPartialRevision(mWkInfo, moved.SrcPath, null);
                    WorkspaceContent.SetPartialRevision(mWkInfo, moved.DstPath, moved.RevInfo);
                }

                List<Difference> written = new List<Difference>(items.Added);
                written.AddRange(items.Changed);

                foreach (Difference diff in written)
                {
                    if (conflicted.Contains(diff.Path))
                    {
                        if (contributorType == MergeContributorType.Update)
                            mProgress.ErrorMessages.Add(new ErrorMessage(
                                WorkspaceContent.GetLocalPath(mWkInfo, diff.Path), "The item is changed in the workspace."));
                        continue;
                    }

                    string localPath = WorkspaceContent.GetLocalPath(mWkInfo, diff.Path);

                    if (diff.IsDirectory)
                        Directory.CreateDirectory(localPath);
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                        File.WriteAllBytes(localPath, repository.GetContent(diff.RevInfo.Id));
                        mProgress.AddDownloadedSize(diff.RevInfo.Size);
                        mProgress.AddDownloadedFile();
                    }

                    WorkspaceContent.SetPartialRevision(mWkInfo, diff.Path, diff.RevInfo);
                }

                foreach (Difference diff in items.Deleted)
                {
                    string localPath = WorkspaceContent.GetLocalPath(mWkInfo, diff.Path);

                    if (File.Exists(localPath))
                        File.Delete(localPath);

                    WorkspaceContent.SetPartialRevision(mWkInfo, diff.Path, null);
                }
            }

            long head = repository.GetBranch(WorkspaceStore.GetBranchName(mWkInfo)).Changeset;
            if (AreSameTree(WorkspaceContent.GetLoadedTree(mWkInfo), repository.GetTree(head).GetRevisionsByPath()))
                WorkspaceContent.SetLoadedChangeset(mWkInfo, head);

            return outOfDateItems;
        }

        // Merges each conflicted file (its loaded revision, the incoming one and the file on disk) and loads the
        // incoming revision; a file the automatic merge can't solve is kept and reported.
        public static void ResolveFileConflicts(
            WorkspaceInfo wkInfo,
            MergeContributorType contributorType,
            List<GluonFileConflict> fileConflicts,
            UpdateProgress progress,
            MergeSolvedFileConflicts solvedFileConflicts,
            IWorkspaceTreeHandler wkTreeHandler,
            IToolLauncher toolLauncher)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            int num = 0;

            foreach (GluonFileConflict conflict in fileConflicts)
            {
                if (progress.IsCanceled)
                    return;

                solvedFileConflicts.SetCurrentConflict(conflict.Mount.Id, conflict.Source.ItemId, ++num);
                string localPath = WorkspaceContent.GetLocalPath(wkInfo, conflict.CmPath);

                string result;
                if (!Codice.CM.Client.Differences.Merge.Automatic3WayMerge.TryMerge(
                        System.Text.Encoding.UTF8.GetString(repository.GetContent(conflict.Base.Id)),
                        System.Text.Encoding.UTF8.GetString(repository.GetContent(conflict.Source.Id)),
                        File.ReadAllText(localPath),
                        Codice.CM.Client.Differences.ComparisonMethodTypes.RecognizeAll, out result))
                {
                    progress.ErrorMessages.Add(new ErrorMessage(localPath,
                        "The file has conflicts the automatic merge can't solve."));
                    continue;
                }

                File.WriteAllText(localPath, result);
                WorkspaceContent.SetPartialRevision(wkInfo, conflict.CmPath, conflict.Source);
                solvedFileConflicts.Add(conflict.Source.ItemId, null);
            }
        }

        static bool AreSameTree(Dictionary<string, RevisionInfo> x, Dictionary<string, RevisionInfo> y)
        {
            if (x.Count != y.Count)
                return false;

            foreach (KeyValuePair<string, RevisionInfo> item in x)
            {
                RevisionInfo other;
                if (!y.TryGetValue(item.Key, out other) || other.Id != item.Value.Id)
                    return false;
            }

            return true;
        }

        readonly WorkspaceInfo mWkInfo;
        readonly UpdateProgress mProgress;
    }
}
