/*
 * Turns the per-language deleted and added candidates of a semantic merge into
 * MergeMoveContributor objects, each holding the source, base and destination syntax trees of one
 * file. These trees let moved code be matched across files. CalculateByLanguage walks each
 * language, gathers its candidates per merge side, and sends conflicts and plain differences
 * through side-specific helpers that all end in one shared builder. The builder parses revisions
 * through the shared ContributorTreeNodes cache and registers each item in the shared MergeItems,
 * whose ids later identify it. Cancellation is checked before every candidate, and a cancelled run
 * surfaces as a null result.
 */
using System.Collections.Generic;
using System.Text;

using Codice.CM.Client.Differences;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Difference = Codice.CM.Common.Merge.Difference;
using DiffMoved = Codice.CM.Common.Merge.DiffMoved;
using Codice.CM.Common.Serialization;
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.MultiFile;
using Codice.Client.Common;
using Codice.Utils;
using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    /// <summary>
    /// Holds no state of its own; the MergeItems and ContributorTreeNodes arguments are the state
    /// shared with other merge stages.
    /// </summary>
    internal static class PossibleMoveContributorsCalculator
    {
        /// <summary>
        /// Returns one contributor list per language, with source-side contributors ahead of
        /// destination-side ones. Only languages that are keys of the deleted-candidates dictionary
        /// get an entry, so a language that appears only in the added dictionaries is never
        /// visited. Returns null as soon as cancellation is seen at any level, so a caller gets
        /// either a complete map or null, never a partial one.
        /// </summary>
        internal static Dictionary<Language, List<MergeMoveContributor>> CalculateByLanguage(
            Dictionary<Language, DeletedConflictCandidates> deletedConflictCandidatesByLanguage,
            Dictionary<Language, AddedConflictCandidates> addedConflictCandidatesByLanguage,
            Dictionary<Language, AddedDifferenceCandidates> addedDifferenceCandidatesByLanguage,
            ContributorTreeNodes contributorTreeNodes,
            MergeItems mergeItems,
            IGetRevisionContent getRevisionContent,
            CancelToken cancelToken)
        {
            Dictionary<Language, List<MergeMoveContributor>> possibleMoveContributorsByLanguage =
                new Dictionary<Language, List<MergeMoveContributor>>();

            foreach (Language language in deletedConflictCandidatesByLanguage.Keys)
            {
                // Checked once per language here and again per candidate in the side helpers, so a
                // cancel request is noticed within one candidate.
                if (cancelToken.IsCancelled())
                    return null;

                List<MergeConflict> conflictCandidatesOnSrc;
                List<Difference> differenceCandidatesOnSrc;
                List<MergeConflict> conflictCandidatesOnDst;
                List<Difference> differenceCandidatesOnDst;

                // The four out lists are always created, even if empty, so the side helpers below
                // can iterate them without null checks.
                GetCandidatesForLanguage(
                    language,
                    deletedConflictCandidatesByLanguage,
                    addedConflictCandidatesByLanguage,
                    addedDifferenceCandidatesByLanguage,
                    out conflictCandidatesOnSrc,
                    out differenceCandidatesOnSrc,
                    out conflictCandidatesOnDst,
                    out differenceCandidatesOnDst);

                List<MergeMoveContributor> possibleMoveContributors =
                    new List<MergeMoveContributor>();

                List<MergeMoveContributor> possibleMoveContributorsOnSrc =
                    CalculatePossibleMoveContributorsOnSrc(
                        conflictCandidatesOnSrc,
                        differenceCandidatesOnSrc,
                        contributorTreeNodes,
                        mergeItems,
                        getRevisionContent,
                        cancelToken);

                // A null sub-result means the token was cancelled partway through this language;
                // null is passed up instead of storing an incomplete list.
                if (possibleMoveContributorsOnSrc == null)
                    return null;

                possibleMoveContributors.AddRange(possibleMoveContributorsOnSrc);

                List<MergeMoveContributor> possibleMoveContributorsOnDst =
                    CalculatePossibleMoveContributorsOnDst(
                        conflictCandidatesOnDst,
                        differenceCandidatesOnDst,
                        contributorTreeNodes,
                        mergeItems,
                        getRevisionContent,
                        cancelToken);

                if (possibleMoveContributorsOnDst == null)
                    return null;

                possibleMoveContributors.AddRange(possibleMoveContributorsOnDst);

                // Dictionary.Add throws on a duplicate key, but each language comes from the keys
                // of one dictionary and is visited once.
                possibleMoveContributorsByLanguage.Add(language, possibleMoveContributors);
            }

            return possibleMoveContributorsByLanguage;
        }

        /// <summary>
        /// Processes conflicts first, then differences. Conflicts already present in mergeItems are
        /// skipped by the shared conflict handler, while differences are registered with no such
        /// check. Returns null if cancelled, or the contributors found, which may be an empty list.
        /// </summary>
        static List<MergeMoveContributor> CalculatePossibleMoveContributorsOnSrc(
            List<MergeConflict> conflictCandidates,
            List<Difference> differenceCandidates,
            ContributorTreeNodes contributorTreeNodes,
            MergeItems mergeItems,
            IGetRevisionContent getRevisionContent,
            CancelToken cancelToken)
        {
            List<MergeMoveContributor> possibleMoveContributors =
                new List<MergeMoveContributor>();

            foreach (MergeConflict mergeConflict in conflictCandidates)
            {
                if (cancelToken.IsCancelled())
                    return null;

                AddPossibleMoveContributor(
                    mergeConflict,
                    contributorTreeNodes,
                    possibleMoveContributors,
                    mergeItems,
                    getRevisionContent);
            }

            foreach (Difference difference in differenceCandidates)
            {
                if (cancelToken.IsCancelled())
                    return null;

                AddPossibleMoveContributorOnSrc(
                    difference,
                    contributorTreeNodes,
                    possibleMoveContributors,
                    mergeItems,
                    getRevisionContent);
            }

            return possibleMoveContributors;
        }

        /// <summary>
        /// Mirrors the source variant. Only the difference handler changes: it puts the
        /// difference's revision on the destination side and fills the source side from base. A
        /// conflict already handled in the source pass is skipped here.
        /// </summary>
        static List<MergeMoveContributor> CalculatePossibleMoveContributorsOnDst(
            List<MergeConflict> conflictCandidates,
            List<Difference> differenceCandidates,
            ContributorTreeNodes contributorTreeNodes,
            MergeItems mergeItems,
            IGetRevisionContent getRevisionContent,
            CancelToken cancelToken)
        {
            List<MergeMoveContributor> possibleMoveContributors =
                new List<MergeMoveContributor>();

            foreach (MergeConflict mergeConflict in conflictCandidates)
            {
                if (cancelToken.IsCancelled())
                    return null;

                AddPossibleMoveContributor(
                    mergeConflict,
                    contributorTreeNodes,
                    possibleMoveContributors,
                    mergeItems,
                    getRevisionContent);
            }

            foreach (Difference difference in differenceCandidates)
            {
                if (cancelToken.IsCancelled())
                    return null;

                AddPossibleMoveContributorOnDst(
                    difference,
                    contributorTreeNodes,
                    possibleMoveContributors,
                    mergeItems,
                    getRevisionContent);
            }

            return possibleMoveContributors;
        }

        /// <summary>
        /// Builds a contributor from a conflict, which carries both a source and a destination
        /// difference. Example: deleted on source and changed on destination gives a null source
        /// revision and path, base taken from the destination difference, and the destination
        /// revision and path from the destination difference.
        /// </summary>
        static void AddPossibleMoveContributor(
            MergeConflict mergeConflict,
            ContributorTreeNodes contributorTreeNodes,
            List<MergeMoveContributor> possibleMoveContributors,
            MergeItems mergeItems,
            IGetRevisionContent getRevisionContent)
        {
            // A conflict registered earlier in this run, for example in the source pass, produces
            // no second contributor. It also gets no new item id.
            if (mergeItems.ContainsConflictItem(mergeConflict))
                return;

            // The returned id is the key that later maps this conflict back to its contributor and
            // declaration descriptor.
            long itemId = mergeItems.AddConflictItem(mergeConflict);

            RevisionInfo baseRevInfo;
            RevisionInfo revInfo;
            RevisionInfo dstRevInfo;

            string srcPath;
            string basePath;
            string dstPath;

            // Base revision and path come from the destination difference when the source
            // difference is Removed, and from the source difference otherwise.
            Difference nonRemovedDifference = mergeConflict.SrcDiff.Status ==
                Difference.DiffNodeStatus.Removed ?
                    mergeConflict.DstDiff : mergeConflict.SrcDiff;

            baseRevInfo = nonRemovedDifference.Base;

            basePath = nonRemovedDifference.Path;

            // A Removed side yields a null revision and path. GetTreeNode turns a null revision
            // into an empty tree, so that side contributes no declarations.
            GetContributorInfo(mergeConflict.SrcDiff, out revInfo, out srcPath);
            GetContributorInfo(mergeConflict.DstDiff, out dstRevInfo, out dstPath);

            AddPossibleMoveContributor(
                mergeConflict.GetRepId(),
                itemId,
                revInfo,
                baseRevInfo,
                dstRevInfo,
                srcPath,
                basePath,
                dstPath,
                contributorTreeNodes,
                possibleMoveContributors,
                getRevisionContent);
        }

        /// <summary>
        /// Handles a difference seen only on the source side. The destination is treated as
        /// unchanged from base, so its revision and path copy the base ones. For an Added
        /// difference there is no base, so the destination side stays null and parses as empty.
        /// </summary>
        static void AddPossibleMoveContributorOnSrc(
            Difference difference,
            ContributorTreeNodes contributorTreeNodes,
            List<MergeMoveContributor> possibleMoveContributors,
            MergeItems mergeItems,
            IGetRevisionContent getRevisionContent)
        {
            // Every call registers a new item, even for the same difference object; only conflicts
            // are checked for earlier registration.
            long itemId = mergeItems.AddSrcDifferenceItem(difference);

            RevisionInfo srcRevInfo = difference.RevInfo;
            RevisionInfo baseRevInfo = difference.Base;
            RevisionInfo dstRevInfo = null;

            string srcPath = difference.Path;
            // For a move, base is the pre-move location. Example: source moved a/Foo.cs to
            // b/Foo.cs gives srcPath b/Foo.cs, and basePath and dstPath both a/Foo.cs.
            string basePath =
                difference is DiffMoved ? ((DiffMoved)difference).SrcPath : difference.Path;
            string dstPath = null;
            // Any status other than Added, including Changed and moved, mirrors base onto the
            // destination side.
            if (difference.Status != Difference.DiffNodeStatus.Added)
            {
                dstRevInfo = baseRevInfo;
                dstPath = basePath;
            }

            AddPossibleMoveContributor(
                DifferenceRepId.Get(difference),
                itemId,
                srcRevInfo,
                baseRevInfo,
                dstRevInfo,
                srcPath,
                basePath,
                dstPath,
                contributorTreeNodes,
                possibleMoveContributors,
                getRevisionContent);
        }

        /// <summary>
        /// Same shape as the source variant with the sides swapped. The difference's own revision
        /// and path fill the destination side, and the source side copies base unless the
        /// difference is Added.
        /// </summary>
        static void AddPossibleMoveContributorOnDst(
            Difference difference,
            ContributorTreeNodes contributorTreeNodes,
            List<MergeMoveContributor> possibleMoveContributors,
            MergeItems mergeItems,
            IGetRevisionContent getRevisionContent)
        {
            long itemId = mergeItems.AddDstDifferenceItem(difference);

            RevisionInfo srcRevInfo = null;
            RevisionInfo baseRevInfo = difference.Base;
            RevisionInfo dstRevInfo = difference.RevInfo;

            string srcPath = null;
            // For a move on the destination side, base is the pre-move path and the destination
            // path is the new one.
            string basePath =
                difference is DiffMoved ? ((DiffMoved)difference).SrcPath : difference.Path;
            string dstPath = difference.Path;
            if (difference.Status != Difference.DiffNodeStatus.Added)
            {
                srcRevInfo = baseRevInfo;
                srcPath = basePath;
            }

            AddPossibleMoveContributor(
                DifferenceRepId.Get(difference),
                itemId,
                srcRevInfo,
                baseRevInfo,
                dstRevInfo,
                srcPath,
                basePath,
                dstPath,
                contributorTreeNodes,
                possibleMoveContributors,
                getRevisionContent);
        }

        /// <summary>
        /// Shared builder for every candidate type. It picks a language from the paths, gets the
        /// three trees through the cache, settles on one encoding and appends a single contributor
        /// to the list.
        /// </summary>
        static void AddPossibleMoveContributor(
            RepId repId,
            long itemId,
            RevisionInfo srcRevInfo,
            RevisionInfo baseRevInfo,
            RevisionInfo dstRevInfo,
            string srcPath,
            string basePath,
            string dstPath,
            ContributorTreeNodes contributorTreeNodes,
            List<MergeMoveContributor> possibleMoveContributors,
            IGetRevisionContent getRevisionContent)
        {
            // Uses the first non-null path, checked in the order source, base, destination. For a
            // conflict deleted on source, the base path decides the parser.
            LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(srcPath ?? basePath ?? dstPath);

            // Any of the three revisions may be null. Each null revision resolves to the cached
            // empty-content tree with a null encoding.
            TreeNodeWithEncoding srcTreeNodeWithEncoding =
                GetTreeNode(
                    srcRevInfo,
                    languageInfo,
                    contributorTreeNodes,
                    getRevisionContent);

            TreeNodeWithEncoding baseTreeNodeWithEncoding =
                GetTreeNode(
                    baseRevInfo,
                    languageInfo,
                    contributorTreeNodes,
                    getRevisionContent);

            TreeNodeWithEncoding dstTreeNodeWithEncoding =
                GetTreeNode(
                    dstRevInfo,
                    languageInfo,
                    contributorTreeNodes,
                    getRevisionContent);

            // Null encodings from absent revisions go in as they are. If the calculator still
            // yields null, EncodingManager.DefaultEncoding is used below.
            Encoding resultEncoding = MergeEncodingCalculator.CalculateResultEncoding(
                baseTreeNodeWithEncoding.Encoding,
                srcTreeNodeWithEncoding.Encoding,
                dstTreeNodeWithEncoding.Encoding);

            // The descriptor is built from the repository id and this run's item id, so it matches
            // the entry registered in mergeItems.
            MergeMoveContributor mergeMoveContributor = new MergeMoveContributor(
                itemId,
                DeclarationItemDescriptor.GetItemDescriptor(repId, itemId),
                srcPath,
                basePath,
                dstPath,
                srcTreeNodeWithEncoding.Node,
                baseTreeNodeWithEncoding.Node,
                dstTreeNodeWithEncoding.Node,
                resultEncoding ?? EncodingManager.DefaultEncoding);

            possibleMoveContributors.Add(mergeMoveContributor);
        }

        /// <summary>
        /// Memoizes parsed trees in contributorTreeNodes, keyed only by revision id. The cache is
        /// shared with the earlier candidate stages, so a revision already parsed there is neither
        /// downloaded nor parsed again.
        /// </summary>
        static TreeNodeWithEncoding GetTreeNode(
            RevisionInfo revInfo,
            LanguageInfo languageInfo,
            ContributorTreeNodes contributorTreeNodes,
            IGetRevisionContent getRevisionContent)
        {
            // -1 is the key for a missing revision. Every null revision therefore shares one
            // cached entry: the parse of empty content.
            long objectId = revInfo == null ? -1 : revInfo.Id;

            TreeNodeWithEncoding result;

            if (contributorTreeNodes.TryGetTreeNode(objectId, out result))
                return result;

            result = RevisionTreeNode.Get(
               revInfo,
               languageInfo,
               getRevisionContent);

            // Stored after a miss so later calls with the same id, from any side or language,
            // reuse this result.
            contributorTreeNodes.AddTreeNode(objectId, result);

            return result;
        }

        /// <summary>
        /// Out values stay null for a Removed difference; otherwise they are the difference's own
        /// revision and path, not its base.
        /// </summary>
        static void GetContributorInfo(
            Difference difference,
            out RevisionInfo revInfo,
            out string path)
        {
            revInfo = null;
            path = null;

            if (difference.Status == Difference.DiffNodeStatus.Removed)
                return;

            revInfo = difference.RevInfo;
            path = difference.Path;
        }

        /// <summary>
        /// Flattens the three per-language dictionaries into four per-side lists. Conflict lists
        /// receive deleted candidates before added ones. A language missing from any dictionary
        /// simply contributes nothing, and all four lists are non-null on return.
        /// </summary>
        static void GetCandidatesForLanguage(
            Language language,
            Dictionary<Language, DeletedConflictCandidates> deletedConflictCandidatesByLanguage,
            Dictionary<Language, AddedConflictCandidates> addedConflictCandidatesByLanguage,
            Dictionary<Language, AddedDifferenceCandidates> addedDifferenceCandidatesByLanguage,
            out List<MergeConflict> conflictCandidatesOnSrc,
            out List<Difference> differencesCandidatesOnSrc,
            out List<MergeConflict> conflictCandidatesOnDst,
            out List<Difference> differencesCandidatesOnDst)
        {
            conflictCandidatesOnSrc = new List<MergeConflict>();
            differencesCandidatesOnSrc = new List<Difference>();
            conflictCandidatesOnDst = new List<MergeConflict>();
            differencesCandidatesOnDst = new List<Difference>();

            DeletedConflictCandidates deletedCandidates;
            if (deletedConflictCandidatesByLanguage.TryGetValue(
                language, out deletedCandidates))
            {
                conflictCandidatesOnSrc.AddRange(deletedCandidates.DeletedOnSrc);
                conflictCandidatesOnDst.AddRange(deletedCandidates.DeletedOnDst);
            }

            AddedConflictCandidates addedConflictCandidates;
            if (addedConflictCandidatesByLanguage.TryGetValue(
                language, out addedConflictCandidates))
            {
                conflictCandidatesOnSrc.AddRange(addedConflictCandidates.AddedOnSrc);
                conflictCandidatesOnDst.AddRange(addedConflictCandidates.AddedOnDst);
            }

            // Plain differences come only from this dictionary; deleted candidates are always
            // conflicts.
            AddedDifferenceCandidates addedDifferenceCandidates;
            if (addedDifferenceCandidatesByLanguage.TryGetValue(
                language, out addedDifferenceCandidates))
            {
                differencesCandidatesOnSrc.AddRange(addedDifferenceCandidates.AddedOnSrc);
                differencesCandidatesOnDst.AddRange(addedDifferenceCandidates.AddedOnDst);
            }
        }
    }
}
