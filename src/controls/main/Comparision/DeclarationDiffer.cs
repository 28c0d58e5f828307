/*
 * Classifies how one tracked method changed between a revision and its parent by parsing both file
 * versions into declaration trees and running a semantic tree diff over them. GetDifferences
 * drives the flow: it locates the method declaration in one tree by exact span, maps it to the
 * other tree by declaration id, keeps the diffs for that id and folds their types into
 * MethodStatus flags. When the revision has a merge source, the same steps run against the merge
 * tree and CombineStatus joins both results. Located declarations are written back onto the
 * revisions.
 */
using System;
using System.IO;
using System.Collections.Generic;

using log4net;

using Codice.Utils;
using Codice.CM.Common;
using Codice.CM.SemanticMerge;
using static Codice.CM.SemanticMerge.TextComparer;
using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    class DeclarationDiffer
    {
        internal DeclarationDiffer(
            IParser parser,
            Settings textSettings,
            IFormatter formatter)
        {
            mParser = parser;
            mTextSettings = textSettings;
            mFormatter = formatter;
        }

        /// <summary>
        /// Both DataPath files must already be on disk, since they are read here synchronously. The
        /// parent tree is the diff source and the revision tree the destination, so Added or
        /// Deleted are relative to the parent.
        /// </summary>
        internal MethodStatus GetDifferences(
            MethodHistoryRevision parent,
            MethodHistoryRevision rev)
        {
            string content = System.IO.File.ReadAllText(rev.DataPath);
            TreeNode tree = mParser.Parse(content);

            string contentParent = System.IO.File.ReadAllText(parent.DataPath);
            TreeNode treeParent = mParser.Parse(contentParent);

            List<Difference> differences =
                GetDifferences(treeParent, tree, mTextSettings, mFormatter);

            MethodStatus status = GetMethodStatus(
                differences, rev, tree, parent, treeParent);

            // A NotFound method cannot be looked for in the merge source, and without a merge
            // source the parent comparison is the whole answer.
            if (status == MethodStatus.NotFound ||
                rev.RevisionMerge == null)
                return status;

            // Only get the merge status if the changeset being processed has 
            // a merge to be processed ( a branch has been merged into the changeset being 
            // processed).            
            string contentMerge = System.IO.File.ReadAllText(rev.RevisionMerge.DataPath);
            TreeNode treeMerge = mParser.Parse(contentMerge);

            // The merge source tree is now the diff base, so this status describes how the method
            // differs between the merged-in revision and this one.
            differences = GetDifferences(
                treeMerge, tree, mTextSettings, mFormatter);

            MethodStatus statusMerge = GetMergeMethodStatus(
                differences, rev, tree, rev.RevisionMerge, treeMerge);

            return CombineStatus(rev, status, statusMerge);
        }

        /// <summary>
        /// CombineStatus fills this list across every GetDifferences call on this instance, and
        /// nothing here clears it, so callers read it after processing all revisions.
        /// </summary>
        internal List<RevisionInfo> GetMergeAddedRevisions()
        {
            return mMergeAddedRevisions;
        }

        MethodStatus GetMethodStatus(
            List<Difference> fileDiffs,
            MethodHistoryRevision rev,
            TreeNode tree,
            MethodHistoryRevision parent,
            TreeNode treeParent)
        {
            // The searched side is the one whose method is already known. Its declaration is
            // located in its own tree and the other revision receives the matching declaration.
            // When the revision itself was not searched, the parent is searched instead and the
            // roles swap, so the method is carried from parent to child.
            if (rev.IsMethodSearched)
                return ProcessDifferences(fileDiffs, rev, tree, parent, treeParent);

            return ProcessDifferences(fileDiffs, parent, treeParent, rev, tree);
        }

        static MethodStatus GetMergeMethodStatus(
            List<Difference> fileDiffs,
            MethodHistoryRevision rev,
            TreeNode tree,
            MethodHistoryRevision revToSearch,
            TreeNode treeToSearch)
        {
            Declaration dec = FindDeclaration(rev.Method, tree);

            // A method absent from the revision tree gives NotChanged, which CombineStatus treats
            // as an unchanged merge.
            if (dec == null)
                return MethodStatus.NotChanged;

            TreeNode nodeToSearch = TreeNodeFinder.FindNode(dec.Id, treeToSearch);

            if (nodeToSearch != null)
            {
                // Unlike ProcessDifferences, a method missing from the merge tree leaves the merge
                // revision's stored method as it was.
                revToSearch.SetMethod(
                    DeclarationInfo.GetDeclarationInfo(
                        nodeToSearch.Declaration, treeToSearch));
            }

            List<Difference> differences = FindDifferences(fileDiffs, dec);

            return GetDifferenceTypes(rev, revToSearch, differences);
        }

        static MethodStatus ProcessDifferences(
            List<Difference> fileDiffs,
            MethodHistoryRevision rev,
            TreeNode tree,
            MethodHistoryRevision revToSearch,
            TreeNode treeToSearch)
        {
            // With no known method nothing can be matched, so the other revision's method is
            // cleared too, and GetDifferences then skips the merge comparison.
            if (rev.Method == null)
            {
                revToSearch.SetMethod(null);
                return MethodStatus.NotFound;
            }

            Declaration dec = null;

            dec = FindDeclaration(rev.Method, tree);

            if (dec == null)
            {
                revToSearch.SetMethod(null);
                return MethodStatus.NotFound;
            }

            // The declaration id links the two trees. A null node means the method has no
            // counterpart there, and the other revision's method is then built from a null
            // declaration.
            TreeNode nodeToSearch = TreeNodeFinder.FindNode(dec.Id, treeToSearch);

            Declaration decToSearch = null;

            if (nodeToSearch != null)
                decToSearch = nodeToSearch.Declaration;

            List<Difference> differences = FindDifferences(fileDiffs, dec);

            revToSearch.SetMethod(DeclarationInfo.GetDeclarationInfo(
                decToSearch, treeToSearch));

            return GetDifferenceTypes(rev, revToSearch, differences);
        }

        /// <summary>
        /// Merge status NotChanged means the method matches the merged-in revision, so the
        /// parent-side status is kept and tagged Merged. Any other merge status collapses to
        /// ChangedChanged and drops the parent-side flags. For example, Changed with an unchanged
        /// merge gives Changed | Merged.
        /// </summary>
        MethodStatus CombineStatus(
            MethodHistoryRevision rev,
            MethodStatus status,
            MethodStatus mergeStatus)
        {
            if (mergeStatus == MethodStatus.NotChanged)
            {
                // The method is new relative to the parent but identical in the merge source. The
                // merge revision therefore takes this revision's method info and is recorded for
                // callers.
                if (status == MethodStatus.Added)
                {
                    rev.RevisionMerge.SetMethod(rev.Method);
                    mMergeAddedRevisions.Add(rev.RevisionMerge.Revision);
                }

                return status | MethodStatus.Merged;
            }

            return MethodStatus.ChangedChanged;
        }

        /// <summary>
        /// Keeps only differences whose declaration id equals the method's id and skips null
        /// entries. An empty input gives an empty list, which GetDifferenceTypes reports as
        /// NotChanged.
        /// </summary>
        static List<Codice.CM.SemanticMerge.Difference> FindDifferences(
            List<Codice.CM.SemanticMerge.Difference> list,
            Declaration declaration)
        {
            List<Codice.CM.SemanticMerge.Difference> result =
                new List<Codice.CM.SemanticMerge.Difference>();

            if (list.Count == 0)
                return result;

            foreach (Codice.CM.SemanticMerge.Difference diff in list)
            {
                if (diff == null)
                    continue;

                if (declaration.Id != diff.Declaration.Id)
                    continue;

                result.Add(diff);
            }

            return result;
        }

        /// <summary>
        /// Folds every matching difference into one flag set. For example, a Changed and a Moved
        /// difference give Changed | Moved. Types outside the switch add nothing, so a non-empty
        /// list can still yield 0.
        /// </summary>
        static MethodStatus GetDifferenceTypes(
            MethodHistoryRevision rev,
            MethodHistoryRevision revToSearch,
            List<Difference> differences)
        {
            if (differences.Count == 0)
                return MethodStatus.NotChanged;

            MethodStatus result = 0;

            foreach (Difference diff in differences)
            {
                switch (diff.Type)
                {
                    case DifferenceType.Added:
                        result |= MethodStatus.Added;
                        break;

                    case DifferenceType.Changed:
                        result |= MethodStatus.Changed;
                        break;

                    case DifferenceType.Deleted:
                        result |= MethodStatus.Deleted;
                        break;

                    case DifferenceType.Moved:
                        result |= ProcessMovedDifference(rev, revToSearch, diff);

                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Positions are stored before the flags are chosen. A difference that is not a DiffMoved
        /// contributes 0.
        /// </summary>
        static MethodStatus ProcessMovedDifference(
            MethodHistoryRevision rev,
            MethodHistoryRevision revToSearch,
            Difference difference)
        {
            DiffMoved moved = difference as DiffMoved;

            if (moved == null)
                return 0;

            UpdateMethodPositionInRevision(rev, revToSearch, moved);

            MethodStatus status = 0;

            if (IsRenamed(moved))
                status |= MethodStatus.Renamed;

            // Leaving the parent scope returns early, so MovedOutOfScope is never combined with
            // Moved, even if the position also differs. A method renamed and moved under another
            // parent gives Renamed | MovedOutOfScope.
            if (IsMovedOutOfScope(moved))
            {
                return status | MethodStatus.MovedOutOfScope;
            }

            if (IsMoved(moved))
                status |= MethodStatus.Moved;

            return status;
        }

        static bool IsRenamed(DiffMoved moved)
        {
            return moved.BaseDeclaration.Identifier != moved.Declaration.Identifier;
        }

        static bool IsMovedOutOfScope(DiffMoved moved)
        {
            return moved.BaseParentId != moved.ParentId;
        }

        static bool IsMoved(DiffMoved moved)
        {
            return moved.BasePosition != moved.Position;
        }

        /// <summary>
        /// Puts the base position on the searched revision and the new position on the revision
        /// itself. GetMethodStatus.ProcessMoved later subtracts these to show the move distance.
        /// </summary>
        static void UpdateMethodPositionInRevision(
            MethodHistoryRevision rev,
            MethodHistoryRevision revToSearch,
            DiffMoved moved)
        {
            // With no method on the searched side there is nowhere to store the base position. The
            // case is logged with changesets, item and identifier, and neither position is
            // updated.
            if (revToSearch.Method == null)
            {
                mLog.ErrorFormat(
                    "Error revision to search is null: cset: {0}; merge from cset: {1}; item: {2}; method: {3}",
                    rev.Changeset,
                    revToSearch.Changeset,
                    rev.Revision.ItemId,
                    moved.Declaration.Identifier);

                return;
            }

            revToSearch.Method.Position = moved.BasePosition;
            rev.Method.Position = moved.Position;
        }

        /// <summary>
        /// Depth-first, pre-order search returning the first node whose declaration span matches
        /// the method's start and end line and column exactly. A null method info never matches, so
        /// the result is then null.
        /// </summary>
        static Declaration FindDeclaration(DeclarationInfo methodInfo, TreeNode node)
        {
            if (AreInSameLocation(methodInfo, node.Declaration))
                return node.Declaration;

            if (!node.HasChildren)
                return null;

            foreach (TreeNode childNode in node.Children)
            {
                Declaration result = FindDeclaration(methodInfo, childNode);

                if (result != null)
                    return result;
            }

            return null;
        }

        static bool AreInSameLocation(DeclarationInfo methodInfo, Declaration declaration)
        {
            if (methodInfo == null)
                return false;

            return methodInfo.Start.Line == declaration.LocationSpan.StartLine &&
                methodInfo.Start.Column == declaration.LocationSpan.StartColumn &&
                methodInfo.End.Line == declaration.LocationSpan.EndLine &&
                methodInfo.End.Column == declaration.LocationSpan.EndColumn;
        }

        static List<Difference> GetDifferences(
            TreeNode srcTree, TreeNode dstTree, Settings textSettings, IFormatter formatter)
        {
            DiffTree diffTree = new DiffTree(srcTree, dstTree, textSettings, formatter);
            diffTree.Diff();
            return diffTree.Differences.Differences;
        }

        List<RevisionInfo> mMergeAddedRevisions = new List<RevisionInfo>();
        readonly IParser mParser;
        readonly Codice.CM.SemanticMerge.TextComparer.Settings mTextSettings;
        readonly Codice.CM.SemanticMerge.IFormatter mFormatter;

        static readonly ILog mLog = LogManager.GetLogger("MethodHistoryControl");
    }
}
