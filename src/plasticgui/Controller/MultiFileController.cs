using System;
using System.Collections.Generic;
using System.IO;

using Codice.Utils;
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui.Model;
using Codice.Tree;
using log4net;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public class MultiFileController
    {
        /// <summary>
        /// Index is one-based for display; Name is the result file name without its directory.
        /// </summary>
        public class CurrentFileInfo
        {
            public string Name;
            public int Index;
        }

        /// <summary>
        /// The source file is used only when the source diff alone spans files; in every other case
        /// the destination declaration's file is used.
        /// </summary>
        public static string GetReferenceFileName(Conflict conflict)
        {
            if (conflict.IsDstDiffMultiFile())
                return conflict.DstDiff.Declaration.FileName;

            if (conflict.IsSrcDiffMultiFile())
                return conflict.SrcDiff.Declaration.FileName;

            return conflict.DstDiff.Declaration.FileName;
        }

        /// <summary>
        /// Symbolic names must be unique across all sets, since Dictionary.Add throws on a repeated
        /// key, and declaration FileNames must match one of them.
        /// </summary>
        public MultiFileController(List<ItemContributors> contributors)
        {
            mContributors = contributors;
            mContributorPositions = GetContributorPositionByFileName(contributors);
        }

        public void SetFileTrees(SemanticMergeSource.FileTrees trees)
        {
            mTrees = trees;
        }

        public void SetSrcDiffResult(DiffResult srcDiffResult)
        {
            // BuildDiffsByFile throws KeyNotFoundException if a diff names a file that is not
            // among the contributors.
            mSrcDiffsByFile = BuildDiffsByFile(srcDiffResult, mContributorPositions);
        }

        public void SetDstDiffResult(DiffResult dstDiffResult)
        {
            mDstDiffsByFile = BuildDiffsByFile(dstDiffResult, mContributorPositions);
        }

        public void SetConflicts(
            List<Conflict> conflicts, 
            List<ConflictContainer> conflictContainers)
        {
            mConflictsByFile = GetConflicts(conflicts, mContributorPositions);
            mConflictContainersByFile = GetConflictContainers(
                conflictContainers, mContributorPositions);

            // Only the first call picks the starting file; later calls keep whatever file is
            // current.
            if (mCurrentFileIndex != -1)
                return;

            mCurrentFileIndex = GetCurrentFileIndex(mConflictsByFile);
        }

        /// <summary>
        /// Until a file is chosen the index is -1, so the first contributor set is returned.
        /// </summary>
        public ItemContributors GetContributors()
        {
            if (mCurrentFileIndex == -1)
                return mContributors[0];

            return mContributors[mCurrentFileIndex];
        }

        public TreeNode GetBaseTree()
        {
            // The tree getters need SetFileTrees and a chosen file, because -1 is not a valid
            // child index; children are indexed in the same order as the contributor sets.
            return mTrees.Base.Children[mCurrentFileIndex];
        }

        public TreeNode GetSrcTree()
        {
            return mTrees.Src.Children[mCurrentFileIndex];
        }

        public TreeNode GetDstTree()
        {
            return mTrees.Dst.Children[mCurrentFileIndex];
        }

        public TreeNode GetResultTree()
        {
            return mTrees.Result.Children[mCurrentFileIndex];
        }

        internal void UpdateResultTree(TreeNode manualEditionResultTree)
        {
            mTrees.Result.Children[mCurrentFileIndex] = manualEditionResultTree;
        }

        /// <summary>
        /// Built on the first request for an index and cached; later calls for that index return
        /// the same instance.
        /// </summary>
        internal SemanticMergeSource.FileTrees GetFileTrees()
        {
            SemanticMergeSource.FileTrees result;

            if (mFileTreesByFile.TryGetValue(mCurrentFileIndex, out result))
                return result;
            
            result = new SemanticMergeSource.FileTrees();

            result.Base = GetBaseTree();
            result.Src = GetSrcTree();
            result.Dst = GetDstTree();
            result.Result = GetResultTree();

            mFileTreesByFile.Add(mCurrentFileIndex, result);

            return result;
        }

        internal CurrentFileInfo GetCurrentFileInfo()
        {
            CurrentFileInfo result = new CurrentFileInfo();

            // Converts to one-based, so internal index 2 is reported as 3.
            result.Index = mCurrentFileIndex + 1;
            result.Name = Path.GetFileName(SemanticToolInfo.GetResultFileName(GetContributors()));

            return result;
        }

        public List<Conflict> GetConflicts()
        {
            // Missing buckets give a fresh empty list; an existing bucket is returned as the
            // stored list itself, so changes to it change this controller.
            if (mConflictsByFile.Count == 0)
                return new List<Conflict>();

            List<Conflict> conflicts;

            if (mConflictsByFile.TryGetValue(mCurrentFileIndex, out conflicts))
                return conflicts;

            return new List<Conflict>();
        }

        public List<ConflictContainer> GetConflictContainers()
        {
            if (mConflictContainersByFile.Count == 0)
                return new List<ConflictContainer>();

            List<ConflictContainer> conflicts;

            if (mConflictContainersByFile.TryGetValue(mCurrentFileIndex, out conflicts))
                return conflicts;

            return new List<ConflictContainer>();
        }

        public DiffResult GetSrcDiffResult()
        {
            DiffResult srcDiffResult;

            if (mSrcDiffsByFile.TryGetValue(mCurrentFileIndex, out srcDiffResult))
                return srcDiffResult;

            return new DiffResult();
        }

        public DiffResult GetDstDiffResult()
        {
            DiffResult dstDiffResult;

            if (mDstDiffsByFile.TryGetValue(mCurrentFileIndex, out dstDiffResult))
                return dstDiffResult;

            return new DiffResult();
        }

        /// <summary>
        /// Builds a new result holding only the current file's entries: differences are filtered by
        /// their own declaration's file, conflicts by GetReferenceFileName.
        /// </summary>
        public SemanticMergeResult GetMergeResultForCurrentFile(
            SemanticMergeResult multiFileMergeResult)
        {
            SemanticMergeResult currentFileMergeResult = new SemanticMergeResult();

            AddDifferences(multiFileMergeResult.AddsApplied, currentFileMergeResult.AddsApplied);
            AddDifferences(multiFileMergeResult.MovesApplied, currentFileMergeResult.MovesApplied);
            AddDifferences(multiFileMergeResult.DeletesApplied, currentFileMergeResult.DeletesApplied);
            AddDifferences(multiFileMergeResult.ModifiesApplied, currentFileMergeResult.ModifiesApplied);
            AddDifferences(multiFileMergeResult.AddsToApply, currentFileMergeResult.AddsToApply);
            AddDifferences(multiFileMergeResult.MovesToApply, currentFileMergeResult.MovesToApply);
            AddDifferences(multiFileMergeResult.DeletesToApply, currentFileMergeResult.DeletesToApply);
            AddDifferences(multiFileMergeResult.ModifiesToApply, currentFileMergeResult.ModifiesToApply);
            AddDifferences(multiFileMergeResult.DiscardedAdded, currentFileMergeResult.DiscardedAdded);
            AddDifferences(multiFileMergeResult.DiscardedMoved, currentFileMergeResult.DiscardedMoved);
            AddDifferences(multiFileMergeResult.DiscardedDeleted, currentFileMergeResult.DiscardedDeleted);
            AddDifferences(multiFileMergeResult.DiscardedModified, currentFileMergeResult.DiscardedModified);

            AddConflicts(multiFileMergeResult.EvilTwins, currentFileMergeResult.EvilTwins);
            AddConflicts(multiFileMergeResult.AddedMoved, currentFileMergeResult.AddedMoved);
            AddConflicts(multiFileMergeResult.AddedDeleted, currentFileMergeResult.AddedDeleted);
            AddConflicts(multiFileMergeResult.ModifiedDeleted, currentFileMergeResult.ModifiedDeleted);
            AddConflicts(multiFileMergeResult.ModifiedModified, currentFileMergeResult.ModifiedModified);
            AddConflicts(multiFileMergeResult.MovedAdded, currentFileMergeResult.MovedAdded);
            AddConflicts(multiFileMergeResult.MovedDeleted, currentFileMergeResult.MovedDeleted);
            AddConflicts(multiFileMergeResult.DivergentMoved, currentFileMergeResult.DivergentMoved);
            AddConflicts(multiFileMergeResult.CycleMoved, currentFileMergeResult.CycleMoved);
            AddConflicts(multiFileMergeResult.MovedEvilTwins, currentFileMergeResult.MovedEvilTwins);
            AddConflicts(multiFileMergeResult.DeletedAdded, currentFileMergeResult.DeletedAdded);
            AddConflicts(multiFileMergeResult.DeletedMoved, currentFileMergeResult.DeletedMoved);
            AddConflicts(multiFileMergeResult.DeletedModified, currentFileMergeResult.DeletedModified);
            AddConflicts(multiFileMergeResult.DeletedMovedSource, currentFileMergeResult.DeletedMovedSource);
            AddConflicts(multiFileMergeResult.MovedSourceDeleted, currentFileMergeResult.MovedSourceDeleted);

            return currentFileMergeResult;
        }

        /// <summary>
        /// Returns true only when the current file actually changes, so callers can skip reloading;
        /// an unknown name selects position 0.
        /// </summary>
        public bool UpdateFile(string currentFile)
        {
            int filePosition = GetFileIndex(currentFile, mContributorPositions);

            if (mCurrentFileIndex == filePosition)
                return false;

            mCurrentFileIndex = filePosition;

            return true;
        }

        static int GetFileIndex(string fileName, Dictionary<string, int> contributorPositions)
        {
            int result = 0;

            if (contributorPositions.TryGetValue(fileName, out result))
                return result;

            return 0;
        }

        void AddConflicts(
            List<Conflict> multiFileConflicts,
            List<Conflict> currentFileConflicts)
        {
            foreach (Conflict conflict in multiFileConflicts)
            {
                int filePosition = GetFilePosition(conflict, mContributorPositions);

                if (filePosition != mCurrentFileIndex)
                    continue;

                currentFileConflicts.Add(conflict);
            }
        }

        /// <summary>
        /// Groups conflicts into buckets keyed by the position of each conflict's reference file.
        /// </summary>
        static Dictionary<int, List<Conflict>> GetConflicts(
            List<Conflict> conflicts, Dictionary<string, int> contributorPositions)
        {
            Dictionary<int, List<Conflict>> result = new Dictionary<int, List<Conflict>>();

            foreach (Conflict conflict in conflicts)
            {
                int filePosition = GetFilePosition(conflict, contributorPositions);

                GetConflicts(filePosition, result).Add(conflict);
            }

            return result;
        }

        static Dictionary<int, List<ConflictContainer>> GetConflictContainers(
            List<ConflictContainer> conflictContainers, Dictionary<string, int> contributorPositions)
        {
            Dictionary<int, List<ConflictContainer>> result = new Dictionary<int, List<ConflictContainer>>();

            foreach (ConflictContainer conflictContainer in conflictContainers)
            {
                // A container is placed by its first conflict, so its ConflictList must not be
                // empty.
                int filePosition = GetFilePosition(conflictContainer.ConflictList[0], contributorPositions);

                GetConflicts(filePosition, result).Add(conflictContainer);
            }

            return result;
        }

        /// <summary>
        /// Only positions with at least one diff get a bucket; the getters return an empty
        /// DiffResult for the others.
        /// </summary>
        static Dictionary<int, DiffResult> BuildDiffsByFile(
            DiffResult diffResult,
            Dictionary<string, int> contributorPositions)
        {
            Dictionary<int, DiffResult> diffsByFile = new Dictionary<int, DiffResult>();

            foreach (Difference addDiff in diffResult.Added)
            {
                int filePosition = contributorPositions[addDiff.Declaration.FileName];

                GetDiffResult(filePosition, diffsByFile).Added.Add(addDiff);
            }

            foreach (Difference deleteDiff in diffResult.Deleted)
            {
                int filePosition = contributorPositions[deleteDiff.Declaration.FileName];

                GetDiffResult(filePosition, diffsByFile).Deleted.Add(deleteDiff);
            }

            foreach (DiffChanged modifiedDiff in diffResult.Modified)
            {
                int filePosition = contributorPositions[modifiedDiff.Declaration.FileName];

                GetDiffResult(filePosition, diffsByFile).Modified.Add(modifiedDiff);
            }

            // Example: a declaration moved from file 0 to file 2 is added to bucket 2 and then to
            // bucket 0; a move within one file is added once.
            foreach (DiffMoved movedDiff in diffResult.Moved)
            {
                int baseFilePosition = contributorPositions[movedDiff.BaseDeclaration.FileName];
                int srcFilePosition = contributorPositions[movedDiff.Declaration.FileName];

                // Moved entries possibly affect more than single file, as by its nature they move code
                // from one file to the other one. For this reason this move entry will be added to the
                // set of both the original file and to the final one.

                GetDiffResult(srcFilePosition, diffsByFile).Moved.Add(movedDiff);

                if (baseFilePosition == srcFilePosition)
                    continue;

                GetDiffResult(baseFilePosition, diffsByFile).Moved.Add(movedDiff);
            }

            return diffsByFile;
        }

        /// <summary>
        /// Get-or-create: the first request for a position inserts an empty list that later adds
        /// fill.
        /// </summary>
        static List<Conflict> GetConflicts(
            int filePosition, Dictionary<int, List<Conflict>> conflicts)
        {
            List<Conflict> conflictsForFile;

            if (!conflicts.TryGetValue(filePosition, out conflictsForFile))
            {
                conflictsForFile = new List<Conflict>();
                conflicts.Add(filePosition, conflictsForFile);
            }

            return conflictsForFile;
        }

        static List<ConflictContainer> GetConflicts(
            int filePosition, Dictionary<int, List<ConflictContainer>> conflictContainers)
        {
            List<ConflictContainer> conflictsForFile;

            if (!conflictContainers.TryGetValue(filePosition, out conflictsForFile))
            {
                conflictsForFile = new List<ConflictContainer>();
                conflictContainers.Add(filePosition, conflictsForFile);
            }

            return conflictsForFile;
        }

        static DiffResult GetDiffResult(
            int filePosition, Dictionary<int, DiffResult> diffResults)
        {
            DiffResult result;

            if (!diffResults.TryGetValue(filePosition, out result))
            {
                result = new DiffResult();
                diffResults.Add(filePosition, result);
            }

            return result;
        }

        /// <summary>
        /// Positions follow list order, with three names registered per set.
        /// </summary>
        static Dictionary<string, int> GetContributorPositionByFileName(
            List<ItemContributors> contributorsList)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();

            int position = 0;

            foreach (ItemContributors contributors in contributorsList)
            {
                result.Add(contributors.Base.FileInfo.SymbolicName, position);
                result.Add(contributors.Src.FileInfo.SymbolicName, position);
                result.Add(contributors.Dst.FileInfo.SymbolicName, position);

                position++;
            }

            return result;
        }

        /// <summary>
        /// Unlike BuildDiffsByFile, each difference goes only to the file of its Declaration, so a
        /// move appears under its destination file here; an unknown file name throws.
        /// </summary>
        void AddDifferences(
            List<Difference> multiFileDiffs,
            List<Difference> currentFileDiffs)
        {
            foreach (Difference diff in multiFileDiffs)
            {
                int filePosition = mContributorPositions[diff.Declaration.FileName];

                if (filePosition != mCurrentFileIndex)
                    continue;

                currentFileDiffs.Add(diff);
            }
        }

        static int GetFilePosition(
            Conflict conflict, Dictionary<string, int> contributorPositions)
        {
            string fileName = GetReferenceFileName(conflict);

            return contributorPositions[fileName];
        }

        /// <summary>
        /// Returns the smallest key, for example keys {3, 1, 4} give 1; with no conflicts it
        /// returns 0.
        /// </summary>
        static int GetCurrentFileIndex(
            Dictionary<int, List<Conflict>> conflictsByFile)
        {
            if (conflictsByFile.Count == 0)
                return 0;

            int result = -1;

            foreach (int index in conflictsByFile.Keys)
            {
                if (result == -1)
                {
                    result = index;
                    continue;
                }

                if (result <= index)
                    continue;

                result = index;
            }

            return result;
        }

        /// <summary>
        /// The per-file maps stay null until their setters run; getters called earlier would throw.
        /// </summary>
        Dictionary<int, List<Conflict>> mConflictsByFile;
        Dictionary<int, List<ConflictContainer>> mConflictContainersByFile;
        Dictionary<int, DiffResult> mSrcDiffsByFile;
        Dictionary<int, DiffResult> mDstDiffsByFile;
        Dictionary<string, int> mContributorPositions;
        SemanticMergeSource.FileTrees mTrees;
        List<ItemContributors> mContributors;

        /// <summary>
        /// -1 means no file has been chosen yet, and SetConflicts uses it to choose the first file
        /// only once.
        /// </summary>
        int mCurrentFileIndex = -1;
        Dictionary<int, SemanticMergeSource.FileTrees> mFileTreesByFile =
            new Dictionary<int, SemanticMergeSource.FileTrees>();
    }
}
