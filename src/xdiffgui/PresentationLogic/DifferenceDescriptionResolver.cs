/*
 * Builds human-readable text for a semantic difference. Simple kinds get a localized type name,
 * and moves are spelled out as renames, parent changes and position shifts, joined through a
 * localized concatenation pattern. Qualified names are resolved against the base, source or
 * destination tree depending on the difference kind and side. An optional contributor name per
 * side is appended as " by <name>".
 */
using System;

using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui;
using Codice.Tree;

using SemanticLocalization = Codice.CM.SemanticMerge.Gui.SemanticLocalization;

namespace XDiffGui.Semantic
{
    public class DifferenceDescriptionResolver
    {
        /// <summary>
        /// The two trees given here are stored as the base and destination trees. mSrcTree is never
        /// assigned on this path.
        /// </summary>
        public DifferenceDescriptionResolver(TreeNode srcTree, TreeNode dstTree)
            : this(srcTree, dstTree, null, null)
        {
        }

        public DifferenceDescriptionResolver(TreeNode srcTree, TreeNode dstTree, string srcContributor, string dstContributor)
        {
            mBaseTree = srcTree;
            mDstTree = dstTree;
            mSrcContributor = srcContributor;
            mDstContributor = dstContributor;
        }

        /// <summary>
        /// The three-way form takes its base, source and destination trees from the merge source.
        /// </summary>
        public DifferenceDescriptionResolver(SemanticMergeSource mergeSource, string srcContributor, string dstContributor)
        {
            mBaseTree = mergeSource.BaseTree;
            mSrcTree = mergeSource.SrcTree;
            mDstTree = mergeSource.DstTree;
            mSrcContributor = srcContributor;
            mDstContributor = dstContributor;
        }

        /// <summary>
        /// Only DiffMoved gets the composed move text; every other difference gets its localized
        /// type name.
        /// </summary>
        public string GetDescription(Difference diff, bool bIsSrc)
        {
            return diff is DiffMoved ? GetMovedDescription(diff as DiffMoved, bIsSrc) : DifferenceTypeResolver.GetDifferenceName(diff);
        }

        public string GetFullDescription(Difference srcDiff, bool bIsSrc)
        {
            return GetFullDescription(srcDiff, bIsSrc, true);
        }

        /// <summary>
        /// Output has the shape "[qualified name] &lt;description&gt;[ by &lt;contributor&gt;] on
        /// source|destination". For example, a change on the source side with no contributor yields
        /// "&lt;qualified name&gt; Changed on source" if the localized type name is "Changed". When
        /// needQualifiedName is false, the name is left out and no tree lookup happens.
        /// </summary>
        public string GetFullDescription(Difference diff, bool bIsSrc, bool needQualifiedName)
        {
            string descr = GetDescription(diff, bIsSrc);
            string movedDif = string.Format("{0}{1} on {2}", descr, GetOwner(bIsSrc), bIsSrc ? "source" : "destination");
            if (!needQualifiedName)
                return movedDif;
            return string.Format("{0} {1}", GetDeclarationIdentifier(diff, bIsSrc), movedDif);
        }

        string GetDeclarationIdentifier(Difference diff, bool bIsSrc)
        {
            // A moved declaration is named by its base declaration, which matches GetTree
            // returning the base tree for moves.
            Declaration decl = diff is DiffMoved ? ((DiffMoved)diff).BaseDeclaration : diff.Declaration;
            TreeNode node = GetTree(diff, bIsSrc);
            return QualifiedNameResolver.GetQualifiedName(decl, node);
        }

        /// <summary>
        /// Deleted and moved differences are resolved against the base tree whichever side is asked
        /// for. All other kinds use the tree of the requested side.
        /// </summary>
        TreeNode GetTree(Difference diff, bool bIsSrc)
        {
            if (diff.Type == DifferenceType.Deleted || diff.Type == DifferenceType.Moved)
            {
                return mBaseTree;
            }
            return bIsSrc ? mSrcTree : mDstTree;
        }

        string GetOwner(bool bIsSrc)
        {
            string owner = bIsSrc ? mSrcContributor : mDstContributor;
            // A null or empty contributor adds nothing, so the description has no " by" part.
            return string.IsNullOrEmpty(owner) ? string.Empty : string.Format(" by {0}", owner);
        }

        /// <summary>
        /// The rename text goes in first. Parent-change or position text is then placed in front of
        /// it through Concat. A parent change returns straight away, so a move that also changed
        /// position reports only the parent change. For example, Renamed plus PositionChanged
        /// yields Concat(positionText, renamedText).
        /// </summary>
        string GetMovedDescription(DiffMoved diffMoved, bool bIsSrc)
        {
            string result = string.Empty;

            if (MovedTypesOperator.ContainsAny(diffMoved.MovedType, MovedType.Renamed))
            {
                result = GetRenamedTextDescription(diffMoved);
            }

            if (MovedTypesOperator.ContainsAny(diffMoved.MovedType, MovedType.ParentChanged))
            {
                result = Concat(GetParentChangedTextDescription(diffMoved, bIsSrc), result);
                return result;
            }

            if (MovedTypesOperator.ContainsAny(diffMoved.MovedType, MovedType.PositionChanged))
            {
                result = Concat(GetPositionChangedTextDescription(diffMoved), result);
            }

            return result;
        }


        string GetRenamedTextDescription(DiffMoved diffMoved)
        {
            return SemanticLocalization.GetString(
                SemanticLocalization.Name.RenamedText, diffMoved.Declaration.Identifier);
        }

        string GetParentChangedTextDescription(DiffMoved diffMoved, bool bIsSrc)
        {
            if (diffMoved.IsMultiFile())
                return GetParentChangedMultiFileTextDescription(diffMoved, bIsSrc);

            return GetParentChangedWithinFileTextDescription(diffMoved, bIsSrc);
        }

        string GetParentChangedMultiFileTextDescription(DiffMoved diffMoved, bool bIsSrc)
        {
            TreeNode node = bIsSrc ? mSrcTree : mDstTree;
            // When the base declaration lives in the same file as this side's tree, the text names
            // the file the declaration moved to. Otherwise it names the base declaration's file.
            if (diffMoved.BaseDeclaration.FileIdentifier == node.Declaration.FileIdentifier)
            {
                return SemanticLocalization.GetString(
                    SemanticLocalization.Name.MultiFileParentChanged, diffMoved.Declaration.FileName);
            }
       
            return SemanticLocalization.GetString(
                SemanticLocalization.Name.MultiFileBaseParentChanged, diffMoved.BaseDeclaration.FileName);
        }

        string GetParentChangedWithinFileTextDescription(DiffMoved diffMoved, bool bIsSrc)
        {
            TreeNode node = bIsSrc ? mSrcTree : mDstTree;
            // A parent id not found in this side's tree is reported with the localized root-parent
            // text. A found parent is shown by its qualified name.
            TreeNode parentNode = TreeNodeFinder.FindNode(diffMoved.ParentId, node);
            string parentName = null == parentNode ? SemanticLocalization.GetString(
                SemanticLocalization.Name.RootParent) : QualifiedNameResolver.GetQualifiedName(
                    parentNode.Declaration, node);

            return SemanticLocalization.GetString(SemanticLocalization.Name.MultiFileParentChanged,
                null == parentName ? SemanticLocalization.GetString(
                    SemanticLocalization.Name.NullParent) : parentName);
        }

        string GetPositionChangedTextDescription(DiffMoved diffMoved)
        {
            // The distance picks the singular or plural text. Base 5 and new position 2 give delta
            // 3, so the plural text is used with "<ItemUp> 3". Base 2 and new 3 give delta 1 and
            // the singular text with "<ItemDown> 1".
            int delta = Math.Abs(diffMoved.BasePosition - diffMoved.Position);

            SemanticLocalization.Name name = delta > 1 ?
                SemanticLocalization.Name.PositionChangedPlural : SemanticLocalization.Name.PositionChanged;

            return SemanticLocalization.GetString(name,
                GetTextPosition(diffMoved.BasePosition, diffMoved.Position));
        }

        string GetTextPosition(int basePosition, int position)
        {
            // A larger position means the item moved down. Equal positions take the up branch with
            // a count of 0.
            if (basePosition < position)
            {
                return string.Format("{0} {1}", 
                    SemanticLocalization.GetString(SemanticLocalization.Name.ItemDown), position - basePosition);
            }

            return string.Format("{0} {1}",
                SemanticLocalization.GetString(SemanticLocalization.Name.ItemUp), basePosition - position);
        }

        /// <summary>
        /// Either side being empty returns the other one unchanged, so no separator is left
        /// dangling. Only two non-empty parts go through the localized concatenation pattern.
        /// </summary>
        string Concat(string result, string text)
        {
            if (result == string.Empty)
                return text;

            if (text == string.Empty)
                return result;

            return SemanticLocalization.GetString(Codice.CM.SemanticMerge.Gui.SemanticLocalization.Name.DescriptionConcatenation, result, text);
        }

        string mSrcContributor;
        string mDstContributor;

        /// <summary>
        /// mSrcTree is filled only by the merge-source constructor.
        /// </summary>
        TreeNode mSrcTree;
        TreeNode mDstTree;
        TreeNode mBaseTree;
    }
}
