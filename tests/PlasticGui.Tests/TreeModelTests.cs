/*
 * Checks the declaration tree built by BuildTree: a file node holding class Calc, whose only
 * member is method Sum, each declaration carrying its own raw text. The tests check that joining
 * the node texts rebuilds the source and that renaming rewrites only the declared name. They also
 * check how languages map to display names and file extensions.
 */
using System.Collections.Generic;

using Codice.Tree;
using Xunit;

namespace PlasticGui.Tests
{
    public class TreeModelTests
    {
        /// <summary>
        /// The class text is split into header and end, so the method text sits between them when
        /// the full text is rebuilt.
        /// </summary>
        const string Header = "class Calc\n{\n";
        const string Method = "    // Sum adds\n    int Sum(int a) { return Sum2(a); }\n";
        const string End = "}\n";

        /// <summary>
        /// Returns the root and hands back the method so tests can rename or inspect it; the file
        /// declaration's texts are empty, so the full text is exactly Header + Method + End.
        /// </summary>
        static TreeNode BuildTree(out MethodDeclaration method)
        {
            FileDeclaration file = new FileDeclaration(
                Language.CSharp, null, null, string.Empty, string.Empty, null, 0, 0);
            TypeDeclaration type = new TypeDeclaration(
                "Calc", "class", null, null, null, null, Header, End, null, null);
            method = new MethodDeclaration(
                "Sum", "method", null, new List<string> { "// Sum adds" }, null, null,
                Method, "int", null, new List<ParameterDeclaration>(), null, "{ return Sum2(a); }");

            TreeNode root = new TreeNode(file);
            TreeNode typeNode = new TreeNode(type);
            typeNode.AddChild(method);
            root.AddChild(typeNode);
            return root;
        }

        [Fact]
        public void FullTextRoundTripsAndRenameRewritesTheDeclarationText()
        {
            MethodDeclaration method;
            TreeNode root = BuildTree(out method);

            Assert.Equal(Header + Method + End, root.GetFullText());

            // Only the declared name changes: the comment '// Sum adds' and the call to Sum2 in
            // the body keep their text.
            DeclarationRenamer.Rename(method, "Add");

            Assert.Equal("Add", method.Identifier);
            Assert.Equal(
                "    // Sum adds\n    int Add(int a) { return Sum2(a); }\n", method.Text);
            Assert.Contains("int Add(int a)", root.GetFullText());
        }

        [Fact]
        public void TextWithoutIdentifierLeavesTheOriginalUntouched()
        {
            MethodDeclaration method;
            BuildTree(out method);

            // The identifier is cut out, leaving 'int (int a)', while Text still holds the
            // original, as the next assertion checks.
            Assert.Equal(
                "    // Sum adds\n    int (int a) { return Sum2(a); }\n",
                method.GetTextWithoutIdentifier());
            Assert.Equal(Method, method.Text);
        }

        [Fact]
        public void LanguageNamesAndExtensions()
        {
            Assert.Equal("C#", LanguageExtensions.GetName(Language.CSharp));
            Assert.Equal(".vb", LanguageExtensions.GetFileExtension(Language.VB));
            // Unsupported falls back to the .txt extension.
            Assert.Equal(".txt", LanguageExtensions.GetFileExtension(Language.Unsupported));
        }
    }
}
