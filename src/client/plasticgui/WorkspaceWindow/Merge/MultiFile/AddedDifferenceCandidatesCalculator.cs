/*
 * Groups source-side and destination-side file differences by language into
 * AddedDifferenceCandidates, which are files whose change may have added declarations. The phases
 * run in a fixed order: source adds, source modifies, destination adds, then destination modifies.
 * A cancellation seen between phases makes the result null. An added file only has to pass the
 * candidate checker. A modified file also has to pass the detector, which parses its base and new
 * revisions and keeps it only if the tree diff reports added nodes; those two trees are then
 * stored in the shared ContributorTreeNodes.
 */
using System.Collections.Generic;

using Codice.CM.Common.Merge;
using Difference = Codice.CM.Common.Merge.Difference;
using Codice.CM.SemanticMerge;
using static Codice.CM.SemanticMerge.TextComparer;
using Codice.Tree;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    public static class AddedDifferenceCandidatesCalculator
    {
        /// <summary>
        /// Wires the default collaborators: an AddedCandidateChecker built from the
        /// deleted-conflict candidates and the same ContributorTreeNodes instance that the modified
        /// phases later fill, plus the default tree-diff detector.
        /// </summary>
        internal static Dictionary<Language, AddedDifferenceCandidates> CalculateByLanguage(
            List<Difference> srcAdds,
            List<Difference> srcModifies,
            List<Difference> dstAdds,
            List<Difference> dstModifies,
            Settings textSettings,
            Dictionary<Language, DeletedConflictCandidates> conflictCandidates,
            ContributorTreeNodes contributorTreeNodes,
            IGetRevisionContent getRevisionContent,
            CancelToken cancelToken)
        {
            return CalculateByLanguage(
                srcAdds,
                srcModifies,
                dstAdds,
                dstModifies,
                textSettings,
                contributorTreeNodes,
                getRevisionContent,
                new AddedCandidateChecker(conflictCandidates, contributorTreeNodes),
                new AddedDifferenceDetector(),
                cancelToken);
        }

        /// <summary>
        /// Overload with injectable checker and detector. The returned dictionary only has keys for
        /// languages that received at least one candidate.
        /// </summary>
        public static Dictionary<Language, AddedDifferenceCandidates> CalculateByLanguage(
            List<Difference> srcAdds,
            List<Difference> srcModifies,
            List<Difference> dstAdds,
            List<Difference> dstModifies,
            Settings textSettings,
            ContributorTreeNodes contributorTreeNodes,
            IGetRevisionContent getRevisionContent,
            IAddedCandidateChecker addedCandidateChecker,
            IAddedDifferenceDetector addedDifferenceDetector,
            CancelToken cancelToken)
        {
            // Buckets are created on demand by GetAddedCandidates, so an empty input yields an
            // empty dictionary rather than null.
            var candidates = new Dictionary<Language, AddedDifferenceCandidates>();

            // Source phases run before destination ones, so within each language the AddedOnSrc
            // list holds plain adds first and then modified files, each group in input order.
            CalculateCandidatesByLanguageForAdded(
                srcAdds, candidates, AddedContributor.Src, addedCandidateChecker, cancelToken);

            // A cancelled run discards whatever was gathered so far; callers must treat null as
            // cancellation, not as "no candidates".
            if (cancelToken.IsCancelled())
                return null;

            CalculateCandidatesByLanguageForModified(
                srcModifies,
                candidates,
                AddedContributor.Src,
                textSettings,
                contributorTreeNodes,
                getRevisionContent,
                addedCandidateChecker,
                addedDifferenceDetector,
                cancelToken);

            if (cancelToken.IsCancelled())
                return null;

            CalculateCandidatesByLanguageForAdded(
                dstAdds, candidates, AddedContributor.Dst, addedCandidateChecker, cancelToken);

            if (cancelToken.IsCancelled())
                return null;

            CalculateCandidatesByLanguageForModified(
                dstModifies,
                candidates,
                AddedContributor.Dst,
                textSettings,
                contributorTreeNodes,
                getRevisionContent,
                addedCandidateChecker,
                addedDifferenceDetector,
                cancelToken);

            return candidates;
        }

        /// <summary>
        /// For each added difference, derives the language from its path and asks the checker
        /// whether it qualifies; no parsing is done here, unlike the modified phase.
        /// </summary>
        static void CalculateCandidatesByLanguageForAdded(
            List<Difference> addedDifferences,
            Dictionary<Language, AddedDifferenceCandidates> candidates,
            AddedContributor contributor,
            IAddedCandidateChecker addedCandidateChecker,
            CancelToken cancelToken)
        {
            foreach (var addDifference in addedDifferences)
            {
                // Stops mid-list; the caller's next IsCancelled check turns the partial result
                // into null.
                if (cancelToken.IsCancelled())
                    return;

                LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(addDifference.Path);

                if (!addedCandidateChecker.IsPossibleCandidate(addDifference, contributor, languageInfo.Language))
                    continue;

                AddCandidate(languageInfo.Language, addDifference, candidates, contributor);
            }
        }

        /// <summary>
        /// Same filtering as for adds, then the detector parses and diffs base against the modified
        /// revision. A null from the detector means a revision could not be turned into a tree or
        /// no nodes were added, and the file is dropped.
        /// </summary>
        static void CalculateCandidatesByLanguageForModified(
            List<Difference> modifiedDifferences,
            Dictionary<Language, AddedDifferenceCandidates> candidates,
            AddedContributor contributor,
            Settings textSettings,
            ContributorTreeNodes contributorTreeNodes,
            IGetRevisionContent getRevisionContent,
            IAddedCandidateChecker addedCandidateChecker,
            IAddedDifferenceDetector addedDifferenceDetector,
            CancelToken cancelToken)
        {
            foreach (var modified in modifiedDifferences)
            {
                if (cancelToken.IsCancelled())
                    return;

                LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(modified.Path);

                if (!addedCandidateChecker.IsPossibleCandidate(modified, contributor, languageInfo.Language))
                    continue;

                AddedDifferenceTrees differenceTrees = addedDifferenceDetector.HasAddedDifference(
                    modified, languageInfo, textSettings, getRevisionContent);

                // Nothing is cached for dropped files, so ContributorTreeNodes only gains trees
                // for files that end up as candidates.
                if (differenceTrees == null)
                    continue;

                // Trees are stored before the candidate is recorded; both are keyed by this
                // difference's base and revision ids.
                contributorTreeNodes.AddTreeNodesFromDifference(modified, differenceTrees);

                AddCandidate(languageInfo.Language, modified, candidates, contributor);
            }
        }

        /// <summary>
        /// Any contributor value other than Src lands in AddedOnDst.
        /// </summary>
        static void AddCandidate(
            Language language,
            Difference differenceCandidate,
            Dictionary<Language, AddedDifferenceCandidates> candidates,
            AddedContributor contributor)
        {
            AddedDifferenceCandidates addedCandidates = GetAddedCandidates(language, candidates);

            if (contributor == AddedContributor.Src)
            {
                addedCandidates.AddedOnSrc.Add(differenceCandidate);
                return;
            }

            addedCandidates.AddedOnDst.Add(differenceCandidate);
        }

        /// <summary>
        /// Get-or-create: the first candidate of a language inserts a fresh, empty
        /// AddedDifferenceCandidates into the caller's dictionary.
        /// </summary>
        static AddedDifferenceCandidates GetAddedCandidates(
            Language language, Dictionary<Language, AddedDifferenceCandidates> addedCandidates)
        {
            AddedDifferenceCandidates result;
            if (!addedCandidates.TryGetValue(language, out result))
            {
                result = new AddedDifferenceCandidates();
                addedCandidates.Add(language, result);
            }

            return result;
        }

        /// <summary>
        /// Carries the two parsed trees of a modified file. The detector passes the base tree as
        /// SrcTree and the modified revision's tree as DstTree.
        /// </summary>
        public class AddedDifferenceTrees
        {
            internal TreeNodeWithEncoding SrcTree { get; private set; }
            internal TreeNodeWithEncoding DstTree { get; private set; }

            public AddedDifferenceTrees(TreeNodeWithEncoding srcTree, TreeNodeWithEncoding dstTree)
            {
                SrcTree = srcTree;
                DstTree = dstTree;
            }
        }

        /// <summary>
        /// Returns the base and modified trees when the modified revision adds nodes relative to
        /// its base, or null otherwise.
        /// </summary>
        public interface IAddedDifferenceDetector
        {
            AddedDifferenceTrees HasAddedDifference(
                Difference modified,
                LanguageInfo languageInfo,
                Settings textSettings,
                IGetRevisionContent getRevisionContent);
        }

        class AddedDifferenceDetector : IAddedDifferenceDetector
        {
            /// <summary>
            /// Parses both revisions with the language's parser via RevisionTreeNode.Get, diffs
            /// them with the language formatter, and keeps the trees only if the diff has at least
            /// one Added entry.
            /// </summary>
            AddedDifferenceTrees IAddedDifferenceDetector.HasAddedDifference(
                Difference modified,
                LanguageInfo languageInfo,
                Settings textSettings,
                IGetRevisionContent getRevisionContent)
            {
                TreeNodeWithEncoding baseTree = RevisionTreeNode.Get(
                    modified.Base, languageInfo, getRevisionContent);

                TreeNodeWithEncoding modifiedTree = RevisionTreeNode.Get(
                    modified.RevInfo, languageInfo, getRevisionContent);

                // If either revision yields no tree, the file cannot be compared semantically and
                // is not a candidate.
                if (baseTree == null || modifiedTree == null)
                    return null;

                IFormatter formatter = FormatterFactory.GetFormatter(languageInfo.Language);

                var diffTree = new DiffTree(
                    baseTree.Node, modifiedTree.Node, textSettings, formatter);
                // Diff must run before Differences is read; the constructor alone does not fill
                // it.
                diffTree.Diff();

                // Only additions count here; a modification that only changes or removes nodes
                // gives null.
                if (diffTree.Differences.Added.Count == 0)
                    return null;

                return new AddedDifferenceTrees(baseTree, modifiedTree);
            }
        }
    }
}
