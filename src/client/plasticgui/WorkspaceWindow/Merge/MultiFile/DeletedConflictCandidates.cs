/*
 * Sorts merge conflicts by language into candidates where one side deleted declarations and, for
 * modified/modified file conflicts, also where a side added declarations. File conflicts are
 * written to temporary files and semantically merged, their parsed trees are cached in
 * ContributorTreeNodes, and the merge result sets the flags. Delete/change and change/delete
 * conflicts need no parsing, because a whole side was deleted. The added candidates go into a
 * dictionary supplied by the caller, while the deleted candidates are returned. A cancellation
 * seen between phases makes the result null.
 */
using System.Collections.Generic;

using Codice.CM.Common.Merge;
using ChangeDeleteConflict = Codice.CM.Common.Merge.ChangeDeleteConflict;
using Codice.CM.Common.Serialization;
using Codice.Tree;
using Codice.CM.SemanticMerge;
using static Codice.CM.SemanticMerge.TextComparer;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    /// <summary>
    /// Per-language conflicts split by which side removed content; a conflict can appear in both
    /// lists.
    /// </summary>
    public class DeletedConflictCandidates
    {
        public List<MergeConflict> DeletedOnSrc { get; private set; }
        public List<MergeConflict> DeletedOnDst { get; private set; }

        public DeletedConflictCandidates()
        {
            DeletedOnSrc = new List<MergeConflict>();
            DeletedOnDst = new List<MergeConflict>();
        }
    }

    /// <summary>
    /// Per-language modified/modified conflicts split by which side added declarations.
    /// </summary>
    public class AddedConflictCandidates
    {
        public List<MergeConflict> AddedOnSrc { get; private set; }
        public List<MergeConflict> AddedOnDst { get; private set; }

        public AddedConflictCandidates()
        {
            AddedOnSrc = new List<MergeConflict>();
            AddedOnDst = new List<MergeConflict>();
        }
    }

    public static class DeletedConflictCandidatesCalculator
    {
        /// <summary>
        /// Uses the default processor, which runs an automatic semantic merge over temporary copies
        /// of the three revisions.
        /// </summary>
        internal static Dictionary<Language, DeletedConflictCandidates> CalculateByLanguage(
            MergeTreeResult conflictsSet,
            Settings textSettings,
            Dictionary<Language, AddedConflictCandidates> addedConflictCandidates,
            ContributorTreeNodes contributorTreeNodes,
            IGetRevisionContent getRevisionContent,
            CancelToken cancelToken)
        {
            return CalculateByLanguage(
                conflictsSet,
                textSettings,
                addedConflictCandidates,
                contributorTreeNodes,
                getRevisionContent,
                new ModifiedModifiedConflictProcessor(),
                cancelToken);
        }

        /// <summary>
        /// Overload with an injectable processor. addedConflictCandidates is mutated in place and
        /// is not part of the return value.
        /// </summary>
        public static Dictionary<Language, DeletedConflictCandidates> CalculateByLanguage(
            MergeTreeResult conflictsSet,
            Settings textSettings,
            Dictionary<Language, AddedConflictCandidates> addedConflictCandidates,
            ContributorTreeNodes contributorTreeNodes,
            IGetRevisionContent getRevisionContent,
            IModifiedModifiedConflictProcessor conflictProcessor,
            CancelToken cancelToken)
        {
            var deletedConflictCandidates = new Dictionary<Language, DeletedConflictCandidates>();

            // With no conflicts of any of the three kinds, an empty dictionary is returned before
            // the cancellation check, and the added-candidates dictionary is left untouched.
            if (conflictsSet.FileConflicts.Count == 0 &&
                conflictsSet.DeleteChangeConflicts.Count == 0 &&
                conflictsSet.ChangeDeleteConflicts.Count == 0)
                return deletedConflictCandidates;

            if (cancelToken.IsCancelled())
                return null;

            // Modified/modified conflicts are processed first; they are the only ones that parse
            // files and add to the tree cache and to the added candidates.
            CalculateConflictCandidatesByLanguageForModifiedModified(
                conflictsSet.FileConflicts,
                textSettings,
                deletedConflictCandidates,
                addedConflictCandidates,
                contributorTreeNodes,
                getRevisionContent,
                conflictProcessor,
                cancelToken);

            if (cancelToken.IsCancelled())
                return null;

            // Delete/change and change/delete conflicts share one handler, which picks the side
            // from IsChangeDelete.
            CalculateConflictCandidatesByLanguageForDeleted(
                conflictsSet.DeleteChangeConflicts, deletedConflictCandidates, cancelToken);

            if (cancelToken.IsCancelled())
                return null;

            CalculateConflictCandidatesByLanguageForDeleted(
                conflictsSet.ChangeDeleteConflicts, deletedConflictCandidates, cancelToken);

            return deletedConflictCandidates;
        }

        /// <summary>
        /// For each semantic file conflict, writes base, destination and source to temporary files,
        /// asks the processor for the merge flags, caches the trees and records the conflict in
        /// every bucket whose flag is set.
        /// </summary>
        static void CalculateConflictCandidatesByLanguageForModifiedModified(
            MergeConflictArray fileConflicts,
            Settings textSettings,
            Dictionary<Language, DeletedConflictCandidates> deletedConflictCandidates,
            Dictionary<Language, AddedConflictCandidates> addedConflictCandidates,
            ContributorTreeNodes contributorTreeNodes,
            IGetRevisionContent getRevisionContent,
            IModifiedModifiedConflictProcessor conflictProcessor,
            CancelToken cancelToken)
        {
            foreach (FileConflict conflict in fileConflicts)
            {
                if (cancelToken.IsCancelled())
                    return;

                // Conflicts the semantic checker does not accept are skipped without creating
                // temporary files.
                if (!SemanticChecker.IsSemanticConflict(conflict))
                    continue;

                // The language, and thus the temporary file extension, comes from the source
                // side's path.
                LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(conflict.Src.Path);

                string extension = languageInfo.Extension;

                // Three separate paths with the language's extension; the parser selected later
                // works on these files.
                string basePath = TmpFSHelper.GetTmpFilePathWithExtension(extension);
                string dstPath = TmpFSHelper.GetTmpFilePathWithExtension(extension);
                string srcPath = TmpFSHelper.GetTmpFilePathWithExtension(extension);

                // The finally block also runs on the continue below and on exceptions, so the
                // temporary files are deleted on every path.
                try
                {
                    getRevisionContent.WriteToTemporaryFile(
                        conflict.Base, basePath);
                    getRevisionContent.WriteToTemporaryFile(
                        conflict.Dst.RevInfo, dstPath);
                    getRevisionContent.WriteToTemporaryFile(
                        conflict.Src.RevInfo, srcPath);

                    // Note the argument order here: base, destination, source. The default
                    // processor reorders them to base, source, destination when building
                    // contributors.
                    ModifiedModifiedConflictData conflictData = conflictProcessor.GetConflictData(
                        basePath, dstPath, srcPath, languageInfo, textSettings);

                    // Null means the merge could not be computed; no trees are cached and the
                    // conflict becomes no candidate.
                    if (conflictData == null)
                        continue;

                    // Encodings are read from the temporary files while they still exist, passed
                    // in base, source, destination order to match AddTreeNodesFromConflict.
                    contributorTreeNodes.AddTreeNodesFromConflict(
                        conflict,
                        conflictData.Trees,
                        FileEncoding.Get(basePath),
                        FileEncoding.Get(srcPath),
                        FileEncoding.Get(dstPath));

                    // The flags are independent, so one conflict may be added to several buckets.
                    // For example, deleted on source and added on destination puts it in
                    // DeletedOnSrc and AddedOnDst.
                    if (conflictData.HasDeletedConflictOnSrc)
                    {
                        AddConflictCandidateDeletedOnSrc(
                            conflict, languageInfo.Language, deletedConflictCandidates);
                    }

                    if (conflictData.HasAddedDifferenceOnSrc)
                    {
                        AddConflictCandidateAddedOnSrc(
                            conflict, languageInfo.Language, addedConflictCandidates);
                    }

                    if (conflictData.HasDeletedConflictOnDst)
                    {
                        AddConflictCandidateDeletedOnDst(
                            conflict, languageInfo.Language, deletedConflictCandidates);
                    }

                    if (conflictData.HasAddedDifferenceOnDst)
                    {
                        AddConflictCandidateAddedOnDst(
                            conflict, languageInfo.Language, addedConflictCandidates);
                    }
                }
                finally
                {
                    TmpFSHelper.DeleteTmpFile(basePath);
                    TmpFSHelper.DeleteTmpFile(dstPath);
                    TmpFSHelper.DeleteTmpFile(srcPath);
                }
            }
        }

        /// <summary>
        /// A change/delete conflict (IsChangeDelete) means the destination deleted the file, so it
        /// goes to DeletedOnDst; otherwise the source deleted it and it goes to DeletedOnSrc.
        /// </summary>
        static void CalculateConflictCandidatesByLanguageForDeleted(
            MergeConflictArray conflicts,
            Dictionary<Language, DeletedConflictCandidates> deletedConflictCandidates,
            CancelToken cancelToken)
        {
            foreach (ChangeDeleteConflict conflict in conflicts)
            {
                if (cancelToken.IsCancelled())
                    return;

                // Non-semantic conflicts are skipped, as in the modified/modified phase.
                if (!SemanticChecker.IsSemanticConflict(conflict))
                    continue;

                // The language is taken from the source difference's path.
                LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(
                    conflict.SrcDiff.Path);

                if (conflict.IsChangeDelete)
                {
                    AddConflictCandidateDeletedOnDst(
                        conflict, languageInfo.Language, deletedConflictCandidates);
                    continue;
                }

                AddConflictCandidateDeletedOnSrc(
                    conflict, languageInfo.Language, deletedConflictCandidates);
            }
        }

        /// <summary>
        /// These four helpers differ only in the dictionary and list they append to; each fetches
        /// or creates the language bucket first.
        /// </summary>
        static void AddConflictCandidateDeletedOnSrc(MergeConflict conflict,
            Language language, Dictionary<Language, DeletedConflictCandidates> deletedConflictCandidates)
        {
            DeletedConflictCandidates candidates = GetConflictCandidates(
                language, deletedConflictCandidates);

            candidates.DeletedOnSrc.Add(conflict);
        }

        static void AddConflictCandidateDeletedOnDst(MergeConflict conflict,
            Language language, Dictionary<Language, DeletedConflictCandidates> deletedConflictCandidates)
        {
            DeletedConflictCandidates candidates = GetConflictCandidates(
                language, deletedConflictCandidates);

            candidates.DeletedOnDst.Add(conflict);
        }

        static void AddConflictCandidateAddedOnSrc(
            MergeConflict conflict,
            Language language,
            Dictionary<Language, AddedConflictCandidates> addedConflictCandidates)
        {
            AddedConflictCandidates candidates = GetConflictCandidates(
                language, addedConflictCandidates);

            candidates.AddedOnSrc.Add(conflict);
        }

        static void AddConflictCandidateAddedOnDst(
            MergeConflict conflict,
            Language language,
            Dictionary<Language, AddedConflictCandidates> addedConflictCandidates)
        {
            AddedConflictCandidates candidates = GetConflictCandidates(
                language, addedConflictCandidates);

            candidates.AddedOnDst.Add(conflict);
        }

        /// <summary>
        /// Get-or-create for deleted buckets; the overload below does the same for added buckets.
        /// </summary>
        static DeletedConflictCandidates GetConflictCandidates(
            Language language, Dictionary<Language, DeletedConflictCandidates> deletedConflictCandidates)
        {
            DeletedConflictCandidates result;
            if (!deletedConflictCandidates.TryGetValue(language, out result))
            {
                result = new DeletedConflictCandidates();
                deletedConflictCandidates.Add(language, result);
            }

            return result;
        }

        static AddedConflictCandidates GetConflictCandidates(
            Language language, Dictionary<Language, AddedConflictCandidates> addedConflictCandidates)
        {
            AddedConflictCandidates result;
            if (!addedConflictCandidates.TryGetValue(language, out result))
            {
                result = new AddedConflictCandidates();
                addedConflictCandidates.Add(language, result);
            }

            return result;
        }

        /// <summary>
        /// Result of one modified/modified merge: the three parsed trees plus one flag per side for
        /// deleted conflicts and for added differences.
        /// </summary>
        public class ModifiedModifiedConflictData
        {
            internal SemanticMergeSource.FileTrees Trees { get; private set; }
            internal bool HasDeletedConflictOnSrc { get; private set; }
            internal bool HasDeletedConflictOnDst { get; private set; }
            internal bool HasAddedDifferenceOnSrc { get; private set; }
            internal bool HasAddedDifferenceOnDst { get; private set; }

            public ModifiedModifiedConflictData(
                SemanticMergeSource.FileTrees trees,
                bool hasDeletedConflictOnSrc,
                bool hasDeletedConflictOnDst,
                bool hasAddedDifferenceOnSrc,
                bool hasAddedDifferenceOnDst)
            {
                Trees = trees;
                HasDeletedConflictOnSrc = hasDeletedConflictOnSrc;
                HasDeletedConflictOnDst = hasDeletedConflictOnDst;
                HasAddedDifferenceOnSrc = hasAddedDifferenceOnSrc;
                HasAddedDifferenceOnDst = hasAddedDifferenceOnDst;
            }
        }

        /// <summary>
        /// Returns null when the files cannot be parsed or rebuilt, which the caller treats as
        /// "skip this conflict".
        /// </summary>
        public interface IModifiedModifiedConflictProcessor
        {
            ModifiedModifiedConflictData GetConflictData(
                string basePath,
                string dstPath,
                string srcPath,
                LanguageInfo languageInfo,
                Settings textSettings);
        }

        class ModifiedModifiedConflictProcessor : IModifiedModifiedConflictProcessor
        {
            /// <summary>
            /// Builds the contributors, parses them with the cached parser for the language and
            /// runs an automatic semantic merge. Deletion flags come from the merge result's
            /// conflict lists; addition flags come from separate base-to-side tree diffs.
            /// </summary>
            ModifiedModifiedConflictData IModifiedModifiedConflictProcessor.GetConflictData(
                string basePath,
                string dstPath,
                string srcPath,
                LanguageInfo languageInfo,
                Settings textSettings)
            {
                // BuildContributors takes base, source, destination; the interface delivers base,
                // destination, source, hence the reordering.
                var contributors = AutomaticSemanticMerge.BuildContributors(basePath, srcPath, dstPath);
                var parser = SemanticParserCache.GetSemanticParser(languageInfo);

                var mergeSource = new SemanticMergeSource(contributors, parser);

                // Any parse or rebuild error makes the trees unusable, so no data is returned.
                if (mergeSource.ErrorContainer.HasUnparsedFiles() ||
                    mergeSource.ErrorContainer.HasUnrebuiltFiles())
                    return null;

                IFormatter formatter = FormatterFactory.GetFormatter(languageInfo.Language);

                SemanticMergeResult mergeResult = AutomaticSemanticMerge.CalculateMerge(
                    mergeSource, false, textSettings, formatter);

                // The Deleted* lists, whose first word is Deleted, count as a deletion on the
                // source side.
                bool hasDeletedConflictOnSrc = mergeResult.DeletedAdded.Count > 0
                    || mergeResult.DeletedModified.Count > 0
                    || mergeResult.DeletedMoved.Count > 0
                    || mergeResult.DeletedMovedSource.Count > 0;

                // The *Deleted lists, whose last word is Deleted, count as a deletion on the
                // destination side.
                bool hasDeletedConflictOnDst = mergeResult.AddedDeleted.Count > 0
                    || mergeResult.ModifiedDeleted.Count > 0
                    || mergeResult.MovedDeleted.Count > 0
                    || mergeResult.MovedSourceDeleted.Count > 0;

                // When some deletions were discarded while others were applied, both sides are
                // flagged, regardless of the lists above.
                if (mergeResult.DiscardedDeleted.Count > 0 && mergeResult.DeletesApplied.Count > 0)
                {
                    hasDeletedConflictOnSrc = true;
                    hasDeletedConflictOnDst = true;
                }

                // Additions are only looked for on a side without a deleted conflict, so per side
                // at most one of the two flags is true. The diff also honours that side's manual
                // matches.
                bool hasAddedDifferenceOnSrc = false;
                if (!hasDeletedConflictOnSrc)
                {
                    var diffTreeOnSrc = new DiffTree(
                        mergeSource.BaseTree, mergeSource.SrcTree, textSettings, formatter, mergeSource.SrcManualMatches);
                    diffTreeOnSrc.Diff();
                    hasAddedDifferenceOnSrc = diffTreeOnSrc.Differences.Added.Count > 0;
                }

                bool hasAddedDifferenceOnDst = false;
                if (!hasDeletedConflictOnDst)
                {
                    var diffTreeOnDst = new DiffTree(
                        mergeSource.BaseTree, mergeSource.DstTree, textSettings, formatter, mergeSource.DstManualMatches);
                    diffTreeOnDst.Diff();
                    hasAddedDifferenceOnDst = diffTreeOnDst.Differences.Added.Count > 0;
                }

                // The trees are returned even when all four flags are false, so the caller still
                // caches them.
                return new ModifiedModifiedConflictData(
                    mergeSource.Trees,
                    hasDeletedConflictOnSrc,
                    hasDeletedConflictOnDst,
                    hasAddedDifferenceOnSrc,
                    hasAddedDifferenceOnDst);
            }
        }
    }
}
