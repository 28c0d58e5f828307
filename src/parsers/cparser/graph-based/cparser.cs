/*
 * Runs one C file through libclang and a fixed sequence of passes that reshape the resulting node
 * tree, then converts it to the generic tree model. Parse builds the node tree and restores any
 * text the recoverer rewrote. It then unifies and flattens declarations, filters preprocessor
 * output, attaches comments, extends declaration ranges, resolves function/variable ambiguity and
 * measures unknown code, before adapting the tree. The translation unit is kept in a field so
 * AdaptTree and the helpers can read it while it is still open inside Parse's using block.
 * Statistics from the last parse are kept for GetStats.
 */
using System;
using System.Collections.Generic;

using ClangSharp;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class CParser
    {
        internal CParser(string[] clangArgs)
        {
            mClangArgs = clangArgs;
        }

        internal ParserStats GetStats()
        {
            return mStats;
        }

        Codice.Tree.TreeNode AdaptTree(Tree tree, List<Error> parsingErrors)
        {
            TreeConverter treeConverter = new TreeConverter(mTranslationUnit);

            Codice.Tree.FileDeclaration fileDeclaration =
                treeConverter.ConvertNode(tree.Root) as Codice.Tree.FileDeclaration;

            fileDeclaration.Errors = parsingErrors;

            Codice.Tree.TreeNode root = new Codice.Tree.TreeNode(fileDeclaration);

            // Children are converted recursively first; conditional directive grouping runs
            // afterwards because it works on the converted Declaration aliases.
            root = ConvertAndAddChildren(root, tree.Root, treeConverter);

            ConditionalDirectiveConverter conditionalDirectiveConverter = new ConditionalDirectiveConverter();

            conditionalDirectiveConverter.ConvertToContainerDeclaration(root);
            return root;
        }

        Codice.Tree.TreeNode ConvertAndAddChildren(
            Codice.Tree.TreeNode root, Node node, TreeConverter converter)
        {
            // A child whose conversion returns null is dropped together with its whole subtree,
            // since recursion only happens for converted nodes.
            foreach (Node child in node.Children)
            {
                Declaration convertednode = converter.ConvertNode(child);

                if (convertednode == null)
                    continue;

                Codice.Tree.TreeNode newRoot = new Codice.Tree.TreeNode(convertednode);

                root.AddChild(ConvertAndAddChildren(newRoot, child, converter));
            }
            return root;
        }

        List<Error> GenerateParsingError()
        {
            // Returns null rather than an empty list when no unknown declarations were found, so
            // the file declaration then gets null Errors.
            if (!HasParsingError())
                return null;

            string errorMessage = string.Format(
                "Some unknown declarations have been detected, they will be kept as text: \n" +
                " - Number of declarations: {0} \n - Code length of declarations: {1}",
                StatsFormatter.GetCount(mStats.UnknownDeclarationsCount, mStats.DeclarationsCount),
                StatsFormatter.GetPercentage(mStats.UnknownCodeLength, mStats.CodeLength));

            Error error = new Error(errorMessage);

            return new List<Error>() { error };
        }

        internal Codice.Tree.TreeNode Parse(string filePath, ClangIssuesRecoverer recoverer)
        {
            using (ClangSharp.Index index = new ClangSharp.Index())
            using (TranslationUnit tu = mTranslationUnit = index.CreateTranslationUnit(filePath, mClangArgs))
            {
                // Cleared first so GetStats returns null if any later step throws before new
                // statistics are stored.
                mStats = null;

                Tree tree = Tree.Build(mTranslationUnit, filePath);

                // Done after the tree is built but before the text-based passes, so the text they
                // read is the original source.
                if (recoverer.NeedsToRewriteCode())
                    mTranslationUnit.UpdateAsciiSource(recoverer.RestoreOriginalText);

                DeclarationsUnifier unifier = new DeclarationsUnifier();
                unifier.UnifyOverlappedDeclarations(tree.Root);
                unifier.UnifyDeclarationWithUnknownComplexType(tree.Root);

                // Built after unification so removed or merged nodes are not in the list the
                // filter and comment attacher use.
                var declarations = DeclarationsSorter.GetDeclarationList(tree.Root);

                PreprocessorFilter preprocessorFilter = new PreprocessorFilter(mTranslationUnit);

                preprocessorFilter.ProcessPreprocessorDirectives(tree, declarations);
                preprocessorFilter.FilterInnerMacroExpansion(tree, declarations);

                CommentAttacher commentAttacher = new CommentAttacher(declarations);
                commentAttacher.Attach(mTranslationUnit.GetComments());

                DeclarationExtender declarationExtender = new DeclarationExtender(mTranslationUnit);
                declarationExtender.ExtendDeclarations(tree.Root);

                unifier.ResolveFunctionVariableAmbiguousDeclarations(tree.Root);

                ExtendedCodeChecker extendedCodeChecker = new ExtendedCodeChecker(mTranslationUnit, tree.Root);
                extendedCodeChecker.CheckExtendedCode();

                // DeclarationsCount counts only the root's direct children, while the unknown
                // counts come from the checker's walk.
                mStats = new ParserStats(
                    mTranslationUnit.AsciiSource.Length,
                    extendedCodeChecker.UnknownCodeLength,
                    tree.Root.Children.Count,
                    extendedCodeChecker.UnknownDeclarationsCount);

                // Adapting happens inside the using block because the converter reads from the
                // translation unit, which is disposed afterwards.
                return AdaptTree(tree, GenerateParsingError());
            }
        }

        bool HasParsingError()
        {
            return mStats.UnknownDeclarationsCount > 0;
        }

        TranslationUnit mTranslationUnit;
        ParserStats mStats;
        string[] mClangArgs;
    }
}
