/*
 * Produces the merged result file from semantic trees. BuildResultTree replays the chosen
 * differences onto the result tree, groups using or import declarations for C#, Java and VB, and
 * then re-parses the tree's full text into a fresh tree. After each re-parse, MatchDeclarationIds
 * runs DiffTree.Diff between the old tree and the reparsed one, with ManualMatches built over the
 * reparsed tree. SaveManualEdition applies the same re-parse and matching to text edited by the
 * user, and SaveResult writes the current result tree's text with the configured encoding.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class ResultTreeBuilder
    {
        public ResultTreeBuilder(
            SemanticMergeSource mergeSource,
            string resultFile,
            System.Text.Encoding resultEncoding,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mMergeSource = mergeSource;
            mResultFile = resultFile;
            mResultEncoding = resultEncoding;
            mTextSettings = textSettings;
            mFormatter = formatter;
        }

        /// <summary>
        /// Changes only the write target; SaveResult calls made afterwards use it.
        /// </summary>
        public void SetResultFile(string resultFile)
        {
            mResultFile = resultFile;
        }

        /// <summary>
        /// The using declarations are grouped before the re-parse so that the fresh tree is built
        /// from the reordered text. ResultTree is replaced by a new object, so any reference to the
        /// old tree held elsewhere still points at the tree from before the re-parse.
        /// </summary>
        public void BuildResultTree(
            List<Difference> operationsToApply,
            List<Conflict> modifiedModifiedConflicts,
            Language language)
        {
            ApplyOperationsToApply(
                 mMergeSource.SrcTree, mMergeSource.ResultTree,
                 operationsToApply, modifiedModifiedConflicts,
                 mTextSettings.TabSpaces);

            if (NeedsUsingDeclarationGrouping(language))
                UsingDeclarationGrouping.EnsureGroupedAbove(mMergeSource.ResultTree.Children);

            mMergeSource.ResultTree = FixTreeLocationSpan(mMergeSource.ResultTree);
        }

        public static void ApplyOperationsToApply(
            TreeNode srcTree,
            TreeNode resultTree,
            List<Difference> operationsToApply,
            List<Conflict> modifiedModifiedConflicts,
            int tabSpaces)
        {
            // With nothing to apply, no OperationsApplier is created and the trees are left as
            // they are.
            if (operationsToApply.Count == 0)
                return;

            OperationsApplier appplier = new OperationsApplier(
                srcTree, resultTree, modifiedModifiedConflicts);

            // A single applier applies every operation in list order, so each operation sees the
            // tree as the earlier ones left it.
            foreach (Difference operation in operationsToApply)
                appplier.ApplyOperation(operation, tabSpaces);
        }

        /// <summary>
        /// Re-parses the edited text and matches it against the current result tree. It then copies
        /// FileInfo from the old root so the new tree keeps the file metadata; both roots must be
        /// FileDeclaration nodes.
        /// </summary>
        public TreeNode SaveManualEdition(
            string resultText,
            TreeNode resultTree)
        {
            TreeNode treeWithChanges =
                mMergeSource.GetResultTree(resultText, mResultEncoding);
            MatchDeclarationIds(resultTree, treeWithChanges);
            
            ((FileDeclaration)treeWithChanges.Declaration).FileInfo =
                ((FileDeclaration)resultTree.Declaration).FileInfo;
            
            return treeWithChanges;
        }

        public virtual void SaveResult()
        {
            FileWriter.WriteFile(
                mMergeSource.ResultTree.GetFullText(), mResultFile, mResultEncoding);
        }

        /// <summary>
        /// Virtual so that subclasses can change how the tree is rebuilt. The returned tree is a
        /// different object from the tree passed in.
        /// </summary>
        protected virtual TreeNode FixTreeLocationSpan(TreeNode treeNode)
        {
            TreeNode fixedTree = mMergeSource.GetResultTree(
                treeNode.GetFullText(), mResultEncoding);

            MatchDeclarationIds(treeNode, fixedTree);
            return fixedTree;
        }

        protected void MatchDeclarationIds(TreeNode srcTree, TreeNode dstTree)
        {
            DiffTree matcher = new DiffTree(
                srcTree, dstTree, mTextSettings, mFormatter, new ManualMatches(dstTree));

            matcher.Diff();
        }

        /// <summary>
        /// Every other language leaves the order of top-level children unchanged.
        /// </summary>
        static bool NeedsUsingDeclarationGrouping(Language language)
        {
            return language == Language.CSharp || language == Language.Java || language == Language.VB;
        }

        protected SemanticMergeSource mMergeSource;
        string mResultFile;
        readonly System.Text.Encoding mResultEncoding;
        readonly TextComparer.Settings mTextSettings;
        readonly IFormatter mFormatter;
    }
}
