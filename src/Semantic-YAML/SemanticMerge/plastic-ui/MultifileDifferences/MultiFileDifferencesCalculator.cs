/*
 * Combines several files' syntax trees into one tree per side, so that a single DiffTree run can
 * see declarations that moved from one file to another. Each contributor's tree is attached under
 * a fresh MultiFileDeclaration root. Its file declaration is renamed "file" plus the contributor's
 * index, and all its nodes are tagged with the item descriptor and path. The merge overload builds
 * source, base and destination roots and diffs base against each of the other two. The two-way
 * overload builds source and destination roots and diffs them directly.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge.MultiFile
{
    public static class MultiFileDifferencesCalculator
    {
        /// <summary>
        /// The source and destination results are both computed against the base tree, giving the
        /// two halves of a SemanticDiffInfoPair.
        /// </summary>
        public static SemanticDiffInfoPair CalculateMultiFileDifferences(
            List<MergeMoveContributor> moveContributors,
            Language language,
            TextComparer.Settings textSettings)
        {
            TreeNode multiFileSrcTree;
            TreeNode multiFileBaseTree;
            TreeNode multiFileDstTree;
            BuildMultiFileTreeNodes(moveContributors,
                out multiFileSrcTree, out multiFileBaseTree, out multiFileDstTree);

            IFormatter formatter = FormatterFactory.GetFormatter(language);

            // The base tree is the first argument, so this diff reads as base to source.
            DiffTree diffTree = new DiffTree(multiFileBaseTree, multiFileSrcTree, textSettings, formatter);
            diffTree.Diff();

            DiffTree diffTreeBaseDst = new DiffTree(multiFileBaseTree, multiFileDstTree, textSettings, formatter);
            diffTreeBaseDst.Diff();

            return new SemanticDiffInfoPair(multiFileSrcTree, multiFileBaseTree, multiFileDstTree, 
                diffTree.Differences, diffTreeBaseDst.Differences, language);
        }

        public static SemanticDiffInfo CalculateMultiFileDifferences(
            List<MoveContributor> moveContributors,
            Language language,
            TextComparer.Settings textSettings)
        {
            TreeNode multiFileSrcTree;
            TreeNode multiFileDstTree;
            BuildMultiFileTreeNodes(moveContributors,
                out multiFileSrcTree, out multiFileDstTree);

            IFormatter formatter = FormatterFactory.GetFormatter(language);

            // Without a base, the source tree takes the first-argument position.
            DiffTree diffTree = new DiffTree(multiFileSrcTree, multiFileDstTree, textSettings, formatter);
            diffTree.Diff();

            return new SemanticDiffInfo(multiFileSrcTree, multiFileDstTree, 
                diffTree.Differences, language);
        }

        /// <summary>
        /// The contributors' own trees are edited in place: their file declarations are renamed and
        /// tagged, and each tree becomes a child of the new root.
        /// </summary>
        public static void BuildMultiFileTreeNodes(
            List<MergeMoveContributor> moveContributors,
            out TreeNode multiFileSrcTree, 
            out TreeNode multiFileBaseTree, 
            out TreeNode multiFileDstTree)
        {
            multiFileSrcTree = new TreeNode(new MultiFileDeclaration());
            multiFileBaseTree = new TreeNode(new MultiFileDeclaration());
            multiFileDstTree = new TreeNode(new MultiFileDeclaration());

            // The index comes from list order. The first contributor gets "file0" on every side,
            // the second "file1", and so on.
            int currentFileId = 0;
            foreach (MergeMoveContributor moveContributor in moveContributors)
            {
                AddContributorFileTree(
                    multiFileSrcTree, moveContributor.SrcTree, currentFileId, moveContributor.ItemDescriptor, moveContributor.SrcPath);
                AddContributorFileTree(
                    multiFileBaseTree, moveContributor.BaseTree, currentFileId, moveContributor.ItemDescriptor, moveContributor.BasePath);
                AddContributorFileTree(
                    multiFileDstTree, moveContributor.DstTree, currentFileId, moveContributor.ItemDescriptor, moveContributor.DstPath);

                currentFileId++;
            }
        }

        static void BuildMultiFileTreeNodes(
            List<MoveContributor> moveContributors,
            out TreeNode multiFileSrcTree,
            out TreeNode multiFileDstTree)
        {
            multiFileSrcTree = new TreeNode(new MultiFileDeclaration());
            multiFileDstTree = new TreeNode(new MultiFileDeclaration());

            int currentFileId = 0;
            foreach (MoveContributor moveContributor in moveContributors)
            {
                AddContributorFileTree(
                    multiFileSrcTree, moveContributor.SrcTree, currentFileId, moveContributor.ItemDescriptor, moveContributor.SourcePath);
                AddContributorFileTree(
                    multiFileDstTree, moveContributor.DstTree, currentFileId, moveContributor.ItemDescriptor, moveContributor.Path);

                currentFileId++;
            }
        }

        static void AddContributorFileTree(TreeNode multiFileTree, TreeNode tree, int fileId, string itemDescriptor, string path)
        {
            SemanticMergeFileInfo fileInfo = new SemanticMergeFileInfo();
            // The symbolic name is the last path segment. For example, "src/a/Foo.cs" gives
            // "Foo.cs", while FileName keeps the full path.
            fileInfo.SymbolicName = System.IO.Path.GetFileName(path);
            fileInfo.FileName = path;

            // The cast requires each contributor tree's root declaration to be a FileDeclaration;
            // any other type throws InvalidCastException.
            FileDeclaration fileDeclaration = (FileDeclaration)tree.Declaration;
            // All sides of one contributor get the same index-based identifier, so their file
            // nodes share an identifier even when their paths differ.
            fileDeclaration.Identifier = "file" + fileId;
            fileDeclaration.FileInfo = fileInfo;

            DeclarationItemMarker.SetItemDescriptor(tree, itemDescriptor, path);

            multiFileTree.AddChild(tree);
        }
    }
}
