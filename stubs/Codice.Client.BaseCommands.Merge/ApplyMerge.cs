// Stand-in for ApplyMerge of the client core (Codice.Client.BaseCommands.Merge): writes a calculated merge into the
// workspace. Changes of the source only are written; file conflicts are merged by the 3-way text merge (or take the
// source or keep the workspace's file when the options say so; one the text merge can't solve is reported and kept);
// solved directory conflicts take the source's item, keep the workspace's, or write the source's item under the new
// name. A merge with nothing left is kept as a pending merge link (naming its base for interval merges only), one
// with conflicts left stays in progress; an incoming-changes merge loads the source changeset instead. It stops
// between items once the notifier has answered a progress report with Cancel.
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.Commands;
using Codice.Client.Interfaces;
using ComparisonMethodTypes = Codice.CM.Client.Differences.ComparisonMethodTypes;
using Codice.CM.Client.Differences.Merge;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Codice.CM.WorkspaceServer.DataStore.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public class ApplyMerge
    {
        public ApplyMerge(WorkspaceInfo wkInfo, IProgressNotifier notifier)
        {
            mWkInfo = wkInfo;
            mNotifier = notifier;
        }

        public UpdateProgress GetProgress()
        {
            return mProgress;
        }

        public bool ProcessMerges(
            MergeSource mergeSource,
            MergeResult filteredMergeResult,
            MergeResult mergeResult,
            MountPointWithPath mount,
            MergeSolvedFileConflicts solvedFiles,
            IToolLauncher toolLauncher,
            MergeConflictArray solvedConflicts,
            MergeResolutionOptions options,
            MergeFileCheckoutMode checkoutMode,
            List<ItemError> errors)
        {
            bool result = Apply(mergeSource, filteredMergeResult, solvedFiles, options, errors);

            PendingMergeLink link = new PendingMergeLink();
            link.MergeType = mergeSource.mergeType;
            link.SourceChangesetId = mergeSource.srcCsetId;
            if (mergeSource.mergeType == MergeType.IntervalCherryPick ||
                mergeSource.mergeType == MergeType.IntervalCherryPickSubtractiveMerge)
                link.BaseChangesetId = mergeResult.AncestorCsetIds[0];
            PendingMergeLinks.SetInProgress(mWkInfo, result ? null : link);

            if (!result)
                return false;

            PendingMergeLinks.Add(mWkInfo, link);
            return result;
        }

        public bool ProcessIncomingChanges(
            MergeSource mergeSource,
            MergeResult filteredMergeResult,
            MergeResult mergeResult,
            MountPointWithPath mount,
            MergeSolvedFileConflicts solvedFiles,
            IToolLauncher toolLauncher,
            MergeConflictArray solvedConflicts,
            MergeResolutionOptions options)
        {
            bool result = Apply(mergeSource, filteredMergeResult, solvedFiles, options, new List<ItemError>());
            WorkspaceContent.SetLoadedChangeset(mWkInfo, mergeSource.srcCsetId);
            mergeSource.dstCsetId = mergeSource.srcCsetId;
            return result;
        }

        bool Apply(
            MergeSource source, MergeResult mergeResult, MergeSolvedFileConflicts solvedFiles,
            MergeResolutionOptions options, List<ItemError> errors)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(source.repInfo.Server, source.repInfo.Name);
            MergeTreeResult changes = mergeResult.ResultConflicts;
            bool bResult = true;

            foreach (MergeConflict change in changes.FilesModifiedOnSource)
                TakeSource(repository, source, change.SrcDiff);

            foreach (DiffChanged add in changes.AddsToApply)
                TakeSource(repository, source, add);

            foreach (DiffMoved move in changes.MovesToApply)
                TakeSource(repository, source, move);

            foreach (Difference delete in changes.DeletesToApply)
                TakeSource(repository, source, delete);

            foreach (FileConflict conflict in changes.FileConflicts)
            {
                if (IsCancelled())
                    break;

                if (!MergeFile(repository, source, conflict, options.Contributor))
                {
                    bResult = false;
                    errors.Add(new ItemError(conflict.Dst.Path, "The file has conflicts the automatic merge can't solve."));
                    continue;
                }

                conflict.IsSolved = true;
                solvedFiles.Add(conflict.Dst.ItemId, null);
            }

            foreach (DirectoryConflict conflict in changes.DirectoryConflicts)
            {
                if (conflict.Resolution == DirectoryConflictResolveActions.KeepSrcChanges)
                    TakeSource(repository, source, conflict.SrcDiff);

                if (conflict.Resolution == DirectoryConflictResolveActions.RenameOnDst)
                    WriteFile(conflict.SrcDiff.Path.Substring(0, conflict.SrcDiff.Path.LastIndexOf('/') + 1) +
                        conflict.NewName, GetContent(repository, source, conflict.SrcDiff.RevInfo));
            }

            return bResult && !IsCancelled();
        }

        bool IsCancelled()
        {
            return mbCancelled;
        }

        void TakeSource(RepositoryData repository, MergeSource source, Difference srcDiff)
        {
            if (IsCancelled())
                return;

            mProgress.SetCurrentFile(srcDiff.Path);

            if (mNotifier != null)
            {
                ProgressEventArgs progress = new ProgressEventArgs(srcDiff.Path);
                mNotifier.SetProgressElement(progress);
                mbCancelled = progress.Cancel;
            }

            if (srcDiff.Base != null)
                File.Delete(GetLocalPath(FindLoadedPath(srcDiff.ItemId) ?? srcDiff.Path));

            if (srcDiff.RevInfo != null)
                WriteFile(srcDiff.Path, GetContent(repository, source, srcDiff.RevInfo));

            if (srcDiff.Base == null)
                WorkspaceContent.AddAdded(mWkInfo, GetLocalPath(srcDiff.Path));
        }

        bool MergeFile(
            RepositoryData repository, MergeSource source, FileConflict conflict, MergeContributorType contributor)
        {
            string localPath = GetLocalPath(conflict.Dst.Path);
            byte[] srcContent = GetContent(repository, source, conflict.Src.RevInfo);

            if (contributor == MergeContributorType.OnlyDest)
                return true;

            if (contributor == MergeContributorType.OnlySource)
            {
                WriteFile(conflict.Dst.Path, srcContent);
                return true;
            }

            string result;
            if (!Automatic3WayMerge.TryMerge(
                    Encoding.UTF8.GetString(repository.GetContent(conflict.Base.Id)),
                    Encoding.UTF8.GetString(srcContent),
                    File.ReadAllText(localPath),
                    ComparisonMethodTypes.RecognizeAll, out result))
                return false;

            File.WriteAllText(localPath, result);
            return true;
        }

        static byte[] GetContent(RepositoryData repository, MergeSource source, RevisionInfo revision)
        {
            if (revision.Id < 0)
                return repository.GetShelve(revision.Id).Contents[revision.Hash];

            return repository.GetContent(revision.Id);
        }

        string FindLoadedPath(long itemId)
        {
            foreach (KeyValuePair<string, RevisionInfo> item in WorkspaceContent.GetLoadedTree(mWkInfo))
            {
                if (item.Value.ItemId == itemId)
                    return item.Key;
            }

            return null;
        }

        void WriteFile(string serverPath, byte[] content)
        {
            string localPath = GetLocalPath(serverPath);
            Directory.CreateDirectory(Path.GetDirectoryName(localPath));
            File.WriteAllBytes(localPath, content);
        }

        string GetLocalPath(string serverPath)
        {
            return WorkspaceContent.GetLocalPath(mWkInfo, serverPath);
        }

        readonly UpdateProgress mProgress = new UpdateProgress();
        readonly WorkspaceInfo mWkInfo;
        readonly IProgressNotifier mNotifier;
        bool mbCancelled;
    }
}
