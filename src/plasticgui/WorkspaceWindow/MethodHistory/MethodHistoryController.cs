/*
 * Tracks how one declaration changes across the revisions of a file. Initialize resolves the
 * selected revision, marking it local when the workspace copy is checked out or edited. It parses
 * that content with a SemanticEngine to find the declaration at the given line and column, and
 * sets up a RevisionFinder and a Downloader. Refresh rebuilds the revision map and starts a
 * MethodHistoryTreeWalker at the selected revision. PrepareRevisions takes the next batch of
 * parent/child pairs and computes their statuses on a pool thread. Callers poll HasCompleted or
 * wait on the done event, repeat until HasFinished, and call Dispose to stop the worker and delete
 * temp files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Codice.CM.Common;
using Codice.CM.Client.Differences.Graphic;
using Codice.Client.BaseCommands;
using Codice.Client.Commands.WkTree;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    public class MethodHistoryController
    {
        /// <summary>
        /// Describes what the user selected: workspace, file, revision spec and the caret position
        /// whose declaration is followed.
        /// </summary>
        public class ViewInfo
        {
            public readonly  WorkspaceInfo WkInfo;
            public readonly  string ItemName;
            public readonly  string Path;
            public readonly  RepositorySpec RepSpec;
            public readonly  string RevSpec;
            public readonly  int LineNumber;
            public readonly  int ColumnNumber;
            public readonly  bool IsCheckedOut;

            public ViewInfo(
                WorkspaceInfo wkInfo,
                string itemName,
                string path,
                RepositorySpec repSpec,
                string revSpec,
                int lineNumber,
                int columnNumber,
                bool isCheckedOut)
            {
                WkInfo = wkInfo;
                ItemName = itemName;
                // A null path becomes empty, so the later string.IsNullOrEmpty checks read it as
                // "no workspace path".
                Path = path == null ? string.Empty : path;
                RepSpec = repSpec;
                RevSpec = revSpec;
                LineNumber = lineNumber;
                ColumnNumber = columnNumber;
                IsCheckedOut = isCheckedOut;
            }
        }

        /// <summary>
        /// TotalRevs counts the map built by the last Refresh. RevId and DeclarationName read state
        /// set by a successful Initialize, so they throw NullReferenceException before that.
        /// </summary>
        public int TotalRevs { get { return mRevsByRevId.Count; } }
        public long RevId { get { return mRevision.Id; } }
        public string DeclarationName { get { return mDeclarationInfo.Name; } }
        public bool IsInitialized { get { return mIsInitialized; } }
        public bool IsPrivateItem { get { return mIsPrivateItem; } }
        public Exception Exception { get { return mException; } }

        public void Initialize(ViewInfo viewInfo)
        {
            try
            {
                // Created first so that the catch block's Dispose can delete it if a later step
                // fails. GetDiffInfo uses this zero-length file for a side that has no content,
                // such as the parent of the oldest revision.
                mEmptyFilePath = CreateEmptyFile(Path.GetExtension(viewInfo.ItemName));

                RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(viewInfo.RepSpec);

                bool bHasChanges;
                RevisionInfo revInfo = GetRevInfo(viewInfo, out bHasChanges);

                // A spec that does not resolve to a revision is treated as a private item.
                // Initialize returns without setting IsInitialized, and IsPrivateItem tells
                // callers this case apart.
                if (revInfo == null)
                {
                    mIsPrivateItem = true;
                    return;
                }

                string selectedPath = viewInfo.Path;

                // Local content is parsed straight from the workspace file. Any other revision is
                // first downloaded to a temp file, and the finder gets the workspace path if there
                // is one, otherwise the temp file.
                if (revInfo.Id == LOCAL_REVISION_ID)
                {
                    mSemanticEngine = new SemanticEngine(selectedPath);
                }
                else
                {
                    mRevisionFilePath = GetRevisionDataToTmpFile(viewInfo.RepSpec, revInfo, viewInfo.ItemName);
                    selectedPath = GetLocalPath(viewInfo.Path, mRevisionFilePath);

                    mSemanticEngine = new SemanticEngine(mRevisionFilePath);
                }

                mSemanticEngine.Init();

                mFinder = new RevisionFinder(
                    viewInfo.WkInfo, selectedPath, repInfo, revInfo, bHasChanges);

                mDownloader = new Downloader(repInfo.Server);

                // Finds the declaration at the caret. Without one there is nothing to follow, so
                // the method throws and the catch block disposes.
                mDeclarationInfo = mSemanticEngine.GetDeclarationInfo(viewInfo.LineNumber, viewInfo.ColumnNumber);
                if (mDeclarationInfo == null)
                    throw new CmClientException("NO_ELEMENT_FOUND");

                // Set only after every step has succeeded; IsSelectedRevision compares against
                // this id.
                mRevision = revInfo;

                mIsInitialized = true;
            }
            catch
            {
                // Deletes the empty file and any downloaded revision file created before the
                // failure, then rethrows the original exception.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// The event is kept in a field, so later parameterless PrepareRevisions calls signal the
        /// same event.
        /// </summary>
        public void Refresh(ManualResetEvent doneEvent)  
        {
            mDoneEvent = doneEvent;

            Refresh();
        }

        /// <summary>
        /// The order matters. Temp files of the old map are released, the map is rebuilt, and only
        /// then is the walker built, because it reads parent links from the map in its constructor.
        /// </summary>
        public void Refresh()
        {
            CleanRevisions();

            BuildRevisions();

            mTreeWalker = new MethodHistoryTreeWalker(mRevsByRevId, mRevision);

            PrepareRevisions();
        }

        public void PrepareRevisions(ManualResetEvent doneEvent)
        {
            mDoneEvent = doneEvent;
            PrepareRevisions();
        }

        /// <summary>
        /// Collects the next batch synchronously, so GetPreparedRevisions has rows at once. The
        /// statuses are then computed on a pool thread, and each row fills in as the worker assigns
        /// its Status.
        /// </summary>
        public void PrepareRevisions()
        {
            GetRevisions();

            ThreadPool.QueueUserWorkItem(new WaitCallback(RunPrepareRevisions));
        }

        public List<MethodHistoryRevision> GetPreparedRevisions()
        {
            return mPreparedRevisions;
        }

        /// <summary>
        /// True once the worker has cleared the pair list, or right away when the batch was empty.
        /// It uses the same lock as the clearing in DoRunPrepareRevisions.
        /// </summary>
        public bool HasCompleted()
        {
            lock(mLock)
            {
                return mRevisionPairList == null || mRevisionPairList.Count == 0;
            }
        }

        public bool HasFinished()
        {
            return mbHasFinished;
        }

        /// <summary>
        /// Sets the flag that the worker checks between pairs and after downloads, so a running
        /// batch stops early. Nothing here resets the flag.
        /// </summary>
        public void Dispose()
        {
            lock (mDisposedLock)
            {
                mbHasDisposed = true;
            }

            CleanRevisions();

            DeleteTmpFile(mEmptyFilePath);
            DeleteTmpFile(mRevisionFilePath);
        }

        /// <summary>
        /// Returns null for a root revision, or when the parent is not among the revisions the
        /// finder returned.
        /// </summary>
        public MethodHistoryRevision GetParent(MethodHistoryRevision rev)
        {
            if (rev == null || rev.Revision.ParentId == NO_PARENT_ID)
                return null;

            MethodHistoryRevision parentRev;
            if (!mRevsByRevId.TryGetValue(rev.Revision.ParentId, out parentRev))
                return null;

            return parentRev;
        }

        /// <summary>
        /// Checks run from the smallest requirement up. Full-file diffs need only downloaded data
        /// without errors. Method diffs also need the method search done, and with
        /// bCheckDifferences a Status must have been assigned, since that is what sets
        /// AreDifferencesProcessed.
        /// </summary>
        public bool IsRevisionReady(
            MethodHistoryRevision rev, bool bCheckDifferences, bool bFullFileDifferences)
        {
            if (rev == null)
                return false;

            if (!rev.IsDownloaded)
                return false;

            if (rev.ContainErrors)
                return false;

            if (bFullFileDifferences)
                return true;

            if (!rev.IsMethodSearched)
                return false;

            if (!bCheckDifferences)
                return true;

            return rev.AreDifferencesProcessed;
        }

        /// <summary>
        /// Builds the left (parent) and right (rev) sides of a diff. A missing parent, or a side
        /// with no file for the chosen mode (for example no method text in that revision), falls
        /// back to the empty temp file.
        /// </summary>
        public DiffViewerData GetDiffInfo(
            MethodHistoryRevision rev,
            MethodHistoryRevision parent,
            bool bFullFileDifferences,
            string path,
            string method)
        {
            DiffViewerData diffData = new DiffViewerData();
            diffData.Extension = System.IO.Path.GetExtension(path);

            string parentFile = parent == null ? null : parent.GetFile(bFullFileDifferences);
            if (parentFile == null)
            {
                parentFile = mEmptyFilePath;
            }

            diffData.Left.SymbolicName = parent == null ?
                string.Empty :
                parent.GetSymbolicName(path, method, bFullFileDifferences);
            diffData.Left.File = parentFile;
            diffData.Left.Encoding = EncodingManager.GetEncoding(parentFile);

            // For revisions backed by local data, the method file is written here if it has not
            // been written yet, before GetFile is read.
            if (rev.UseLocalData)
                rev.GenerateMethodData();

            string revisionFile = rev.GetFile(bFullFileDifferences);

            if (revisionFile == null)
            {
                revisionFile = mEmptyFilePath;
            }

            diffData.Right.SymbolicName = rev.GetSymbolicName(path, method, bFullFileDifferences);
            diffData.Right.File = revisionFile;
            diffData.Right.Encoding = EncodingManager.GetEncoding(revisionFile);
            return diffData;
        }

        void GetRevisions()
        {
            mPreparedRevisions = new List<MethodHistoryRevision>();
            mRevisionPairList = new List<MethodHistoryRevisionPair>();

            // Stops after NUM_REVS_BY_TIME pairs, and an exhausted walker sets mbHasFinished.
            // Example: with 4 pairs left, the loop adds 4, the fifth call returns null and
            // HasFinished becomes true.
            for (int i = 0; i < NUM_REVS_BY_TIME; i++)
            {
                MethodHistoryRevisionPair pair = mTreeWalker.GetNextRevisionPairToProcess();

                if (pair == null)
                {
                    mbHasFinished = true;
                    return;
                }

                mRevisionPairList.Add(pair);
                mPreparedRevisions.Add(pair.ChildRevision);
            }
        }

        void RunPrepareRevisions(object state)
        {
            // The work runs on a pool thread, so the thread sets up its own call context here and
            // cleans it in the finally block.
            CmConnection.Get().InitCallContextWithDefaultUser();
            try
            {
                DoRunPrepareRevisions();
            }
            catch(Exception ex)
            {
                // The exception is kept for the Exception property and does not escape the pool
                // thread. In that case the pair list is not cleared and the done event is not set.
                mException = ex;
            }
            finally
            {
                CmCallContext.Current.Clean();
            }
        }

        MethodStatus GetChildRevisionStatus(
            MethodHistoryRevisionPair pair)
        {
            // The selected revision already has its declaration from Initialize, so it is set
            // directly rather than searched for.
            if (IsSelectedRevision(pair.ChildRevision.Revision))
            {
                pair.ChildRevision.SetMethod(mDeclarationInfo);
            }

            // Without a parent, only the child is downloaded, and the status depends only on
            // whether the child contains the method.
            if (pair.ParentRevision == null)
            {
                mDownloader.Download(pair.ChildRevision);
                mDownloader.Flush();

                return GetDifferencesNoParent(pair.ChildRevision);
            }

            // The merge source, when present, is queued into the same flush as the child and the
            // parent.
            if (pair.ChildRevision.RevisionMerge != null)
            {
                mDownloader.Download(pair.ChildRevision.RevisionMerge);
            }

            mDownloader.Download(pair.ChildRevision);
            mDownloader.Download(pair.ParentRevision);
            mDownloader.Flush();

            // Dispose may have run during the flush. The pair is then left as PendingToSolve
            // instead of being compared.
            if (IsDisposed())
                return MethodStatus.PendingToSolve;

            return mSemanticEngine.GetDifferences(
                pair.ParentRevision, pair.ChildRevision);
        }

        /// <summary>
        /// After the main batch, follows each revision that the semantic engine reports as
        /// merge-added, copying the list before walking it.
        /// </summary>
        void RunPrepareMergeAddedRevisions()
        {
            List<RevisionInfo> addedRevisions = new List<RevisionInfo>(
                mSemanticEngine.GetMergeAddedRevisions());

            if (addedRevisions.Count == 0)
                return;

            foreach (RevisionInfo addedRevisionInfo in addedRevisions)
            {
                if (IsDisposed())
                    return;

                RunPrepareMergeAddedRevision(addedRevisionInfo);
            }
        }

        /// <summary>
        /// Walks from a merge-added revision with a fresh walker over the shared map, for up to
        /// NUM_REVS_BY_TIME pairs. It stops at the first pair whose child comes out as Added.
        /// </summary>
        void RunPrepareMergeAddedRevision(RevisionInfo added)
        {
            MethodHistoryTreeWalker treeWalker = new MethodHistoryTreeWalker(mRevsByRevId, added);
            for (int i = 0; i < NUM_REVS_BY_TIME; i++)
            {
                if (IsDisposed())
                    return;

                MethodHistoryRevisionPair pair = treeWalker.GetNextRevisionPairToProcess();

                if (pair == null)
                    return;

                pair.ChildRevision.Status = GetChildRevisionStatus(pair);

                if (pair.ChildRevision.Status == MethodStatus.Added)
                    return;
            }
        }

        void DoRunPrepareRevisions()
        {
            foreach (MethodHistoryRevisionPair pair in mRevisionPairList)
            {
                // Checked before each pair so Dispose ends the batch early. That path returns
                // before the list is cleared and the event is set.
                if (IsDisposed())
                    return;

                pair.ChildRevision.Status = GetChildRevisionStatus(pair);
            }

            RunPrepareMergeAddedRevisions();

            // Clearing the list under mLock is what makes HasCompleted return true. The event is
            // set inside the same lock, so a waiter sees the cleared list.
            lock (mLock)
            {
                mRevisionPairList.Clear();
                if (mDoneEvent != null)
                {
                    mDoneEvent.Set();
                }
            }
        }

        /// <summary>
        /// Used for the oldest revision: Added if it contains the method, NotChanged if it does
        /// not.
        /// </summary>
        static MethodStatus GetDifferencesNoParent(
            MethodHistoryRevision rev)
        {
            if (rev.Method == null)
                return MethodStatus.NotChanged;
            return MethodStatus.Added;
        }

        void BuildRevisions()
        {
            ICollection<MethodHistoryRevision> revisionList = mFinder.GetRevisions();

            mRevsByRevId.Clear();
            foreach (MethodHistoryRevision rev in revisionList)
            {
                // A later revision with the same Id overwrites an earlier one.
                mRevsByRevId[rev.Revision.Id] = rev;
            }
        }

        void CleanRevisions()
        {
            List<MethodHistoryRevision> revList = new List<MethodHistoryRevision>();

            // An empty map returns here, so mPreparedRevisions and mbHasFinished are reset only
            // when there were revisions. The removed revisions' temp files are deleted in the
            // background.
            if (mRevsByRevId == null || mRevsByRevId.Count == 0)
                return;

            revList.AddRange(mRevsByRevId.Values);

            mRevsByRevId.Clear();
            mPreparedRevisions = null;
            mbHasFinished = false;

            TmpFilesCleaner tmpFilesCleaner = new TmpFilesCleaner(revList);
            tmpFilesCleaner.AsyncRemoveTmpFiles();
        }

        static string CreateEmptyFile(string extension)
        {
            string path = BaseServices.GetTmpFilePathWithExtension(extension);

            // File.Create returns an open stream. Disposing it at once leaves a closed,
            // zero-length file.
            using (File.Create(path))
            {
            }
            return path;
        }

        static string GetRevisionDataToTmpFile(
            RepositorySpec repSpec,
            RevisionInfo revInfo,
            string itemName)
        {
            // The file is named after the item's file name inside the system temp folder, so two
            // items with the same file name share this path.
            string tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(itemName));
            Plastic.API.GetRevisionDataToFile(repSpec, revInfo, tempFilePath);
            return Codice.Client.Common.Platform.GetPath(tempFilePath);
        }

        /// <summary>
        /// Resolves the spec and decides whether the revision must be read from the workspace.
        /// Example: the spec names revision 120, the workspace node also holds 120 and the file is
        /// edited, so bHasChanges is true and Id becomes LOCAL_REVISION_ID. If the workspace held
        /// 118 instead, revision 120 is returned unchanged while bHasChanges still reports the
        /// edit.
        /// </summary>
        static RevisionInfo GetRevInfo(
            ViewInfo viewInfo,
            out bool bHasChanges)
        {
            SpecGenerator specGenerator = new SpecGenerator();

            BaseRevSpec baseRevSpec = specGenerator.GenRevSpec(
                false, viewInfo.RevSpec,
                CmConnection.Get().UnityOrgResolver);

            // The as cast yields null for an object that is not a revision, and Initialize treats
            // that as a private item.
            RevisionInfo revInfo = Plastic.API.GetObjectInfoFromSpec(baseRevSpec)
                as RevisionInfo;

            bHasChanges = false;

            if (revInfo == null)
                return null;

            // A checked-out file uses local content without consulting the workspace tree.
            if (viewInfo.IsCheckedOut)
            {
                revInfo.Id = LOCAL_REVISION_ID;
                return revInfo;
            }

            if (string.IsNullOrEmpty(viewInfo.Path))
                return revInfo;

            WorkspaceTreeNode wkNode = GetWorkspaceTreeNode(viewInfo.WkInfo, viewInfo.Path);

            bHasChanges = HasChanges(wkNode, viewInfo.Path, viewInfo.WkInfo.IsDynamic);

            // Local edits replace the revision only when the workspace holds that same revision.
            if (revInfo.Id != wkNode.RevInfo.Id)
                return revInfo;

            if (bHasChanges)
                revInfo.Id = LOCAL_REVISION_ID;

            return revInfo;
        }

        static WorkspaceTreeNode GetWorkspaceTreeNode(
            WorkspaceInfo wkInfo, string path)
        {
            return Plastic.API.GetWorkspaceTreeNode(wkInfo, path);
        }

        static bool HasChanges(
            WorkspaceTreeNode wkNode, string path, bool bIsVfs)
        {
            return ChangedFileChecker.IsChanged(
                wkNode.LocalInfo, path, bIsVfs, true);
        }

        bool IsSelectedRevision(RevisionInfo revision)
        {
            return revision.Id == mRevision.Id;
        }

        bool IsDisposed()
        {
            lock(mDisposedLock)
            {
                return mbHasDisposed;
            }
        }

        /// <summary>
        /// Prefers the workspace path; the finder works from the downloaded temp file only when
        /// there is no workspace path.
        /// </summary>
        static string GetLocalPath(
            string viewInfoPath,
            string selectedPath)
        {
            if (string.IsNullOrEmpty(viewInfoPath))
                return selectedPath;

            return Codice.Client.Common.Platform.GetPath(viewInfoPath);
        }

        static void DeleteTmpFile(string tmpFile)
        {
            if (!string.IsNullOrEmpty(tmpFile) && BaseServices.FileExists(tmpFile))
                BaseServices.DeleteTmpFile(tmpFile);
        }

        /// <summary>
        /// Guards mRevisionPairList between the worker thread and HasCompleted.
        /// </summary>
        object mLock = new object();

        RevisionFinder mFinder;
        Downloader mDownloader;

        MethodHistoryTreeWalker mTreeWalker;
        /// <summary>
        /// Passed by reference to each walker created here, and cleared and refilled on Refresh.
        /// </summary>
        Dictionary<long, MethodHistoryRevision> mRevsByRevId =
            new Dictionary<long, MethodHistoryRevision>();

        SemanticEngine mSemanticEngine;

        RevisionInfo mRevision;

        string mEmptyFilePath;
        string mRevisionFilePath;
        DeclarationInfo mDeclarationInfo;
        bool mbHasFinished = false;

        bool mIsInitialized = false;
        bool mIsPrivateItem = false;

        bool mbHasDisposed = false;
        object mDisposedLock = new object();

        Exception mException = null;

        List<MethodHistoryRevision> mPreparedRevisions;
        List<MethodHistoryRevisionPair> mRevisionPairList;
        /// <summary>
        /// Batch size for each PrepareRevisions call and for each merge-added walk.
        /// </summary>
        const int NUM_REVS_BY_TIME = 10;
        /// <summary>
        /// Id given to a revision whose content is read from the workspace instead of the
        /// repository.
        /// </summary>
        const long LOCAL_REVISION_ID = -2;
        /// <summary>
        /// Parent id of a root revision; the walker uses the same value.
        /// </summary>
        const long NO_PARENT_ID = -1;

        ManualResetEvent mDoneEvent;
    }
}
