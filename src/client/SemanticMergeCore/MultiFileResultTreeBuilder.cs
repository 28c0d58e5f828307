/*
 * Builds and saves merge results where the result tree's root holds one child per file. Child i is
 * paired by index with resultPaths[i] and resultEncodings[i], and in SaveResult with the
 * destination tree's child i, so these lists must line up in order and length. FixTreeLocationSpan
 * reparses each merged child into a new root, stamps the file name on every node and attaches the
 * file info that SaveResult later reads to write each file.
 */
using System.Collections.Generic;
using System.Text;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class MultiFileResultTreeBuilder : ResultTreeBuilder
    {
        /// <summary>
        /// The base class receives only the first path and encoding, and the full lists are kept
        /// for the per-file steps.
        /// </summary>
        public MultiFileResultTreeBuilder(
            SemanticMergeSource mergeSource,
            List<string> resultPaths,
            List<Encoding> resultEncodings,            
            TextComparer.Settings textSettings,
            IFormatter formatter) :
            base(mergeSource, resultPaths[0], resultEncodings[0], textSettings, formatter)
        {
            mResultPaths = resultPaths;
            mResultEncodings = resultEncodings;
        }

        protected override TreeNode FixTreeLocationSpan(TreeNode treeNode)
        {
            TreeNode result = new TreeNode(new MultiFileDeclaration());

            for (int i = 0; i < treeNode.Children.Count; i++)
            {
                TreeNode child = treeNode.Children[i];

                string resultPath = mResultPaths[i];
                Encoding resultEncoding = mResultEncodings[i];

                // Each merged child is reparsed from its own full text with that file's encoding,
                // and MatchDeclarationIds is given both the merged tree and the reparsed one.
                TreeNode fixedChild = mMergeSource.GetResultTree(child.GetFullText(), resultEncoding);

                MatchDeclarationIds(child, fixedChild);

                SetFileName(fixedChild, resultPath);

                SetSemanticMergeFileInfo(
                    fixedChild.Declaration as FileDeclaration, resultPath, resultEncoding);

                result.AddChild(fixedChild);
            }

            return result;
        }

        public override void SaveResult()
        {
            for (int i = 0; i < mMergeSource.ResultTree.Children.Count; i++)
            {
                TreeNode treeNode = mMergeSource.ResultTree.Children[i];
                FileDeclaration fileDeclaration = treeNode.Declaration as FileDeclaration;

                // The line ending comes from the destination version of the same file, falling
                // back to the platform newline when that text has no line break.
                string endOfLine = EndOfLineFinder.GetEndOfLineFromContent(
                    mMergeSource.DstTree.Children[i].GetFullText());

                FileWriter.WriteFile(
                    treeNode.GetFullText(),
                    fileDeclaration.FileInfo.FileName,
                    fileDeclaration.FileInfo.Encoding,
                    endOfLine);
            }
        }

        /// <summary>
        /// The method recurses so that every node in the file's subtree carries the file name.
        /// </summary>
        void SetFileName(TreeNode tree, string fileName)
        {
            tree.Declaration.FileName = fileName;

            if (!tree.HasChildren)
                return;

            foreach (TreeNode subtree in tree.Children)
            {
                SetFileName(subtree, fileName);
            }
        }

        void SetSemanticMergeFileInfo(
            FileDeclaration fileDeclaration, string fileName, Encoding encoding)
        {
            fileDeclaration.FileInfo = new SemanticMergeFileInfo();
            fileDeclaration.FileInfo.FileName = fileName;
            fileDeclaration.FileInfo.SymbolicName = fileName;
            fileDeclaration.FileInfo.Encoding = encoding;
        }

        List<string> mResultPaths;
        List<Encoding> mResultEncodings;
    }
}
