/*
 * Tests the parsing and two-way diff engine directly, on in-memory strings. The Roslyn tree
 * builders turn C# or VB text into declaration trees. DiffTree then compares two parsed trees
 * using TextComparer settings and an optional formatter. Base, Replace and Find are internal so
 * the other test classes reuse them through a static using, while Names and Diff stay private to
 * this class.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.CM.SemanticMerge;
using Codice.Tree;
using Xunit;

namespace PlasticGui.Tests
{
    public class SemanticEngineTests
    {
        /// <summary>
        /// A small C# file with namespace Shop, class Cart and the methods Count, Add and Remove.
        /// Tests across all four files derive variants by replacing exact fragments of it,
        /// including the eight-space indentation and the blank lines. Editing this text can
        /// therefore make those Replace calls fail their Contains check.
        /// </summary>
        internal const string Base =
@"using System;

namespace Shop
{
    class Cart
    {
        int Count() { return 1; }

        void Add(int item)
        {
            Console.WriteLine(item);
        }

        void Remove(int item) { }
    }
}
";

        /// <summary>
        /// The Contains assertion makes a fragment that no longer matches fail the test here,
        /// instead of silently leaving the text unchanged. string.Replace rewrites every
        /// occurrence, not just the first.
        /// </summary>
        internal static string Replace(string text, string from, string to)
        {
            Assert.Contains(from, text);
            return text.Replace(from, to);
        }

        /// <summary>
        /// Collects identifiers depth-first in pre-order, root first. For Base it includes Shop,
        /// Cart, Count, Add and Remove.
        /// </summary>
        static List<string> Names(TreeNode node)
        {
            List<string> result = new List<string> { node.Declaration.Identifier };
            if (node.HasChildren)
                foreach (TreeNode child in node.Children)
                    result.AddRange(Names(child));
            return result;
        }

        /// <summary>
        /// Searches depth-first and returns the first matching node in pre-order, or null when none
        /// matches. Select is lazy, so FirstOrDefault stops descending at the first child subtree
        /// that yields a match.
        /// </summary>
        internal static TreeNode Find(TreeNode node, string identifier)
        {
            if (node.Declaration.Identifier == identifier)
                return node;
            if (!node.HasChildren)
                return null;
            return node.Children.Select(c => Find(c, identifier)).FirstOrDefault(n => n != null);
        }

        [Fact]
        public void ParsesCSharpIntoDeclarationsWhoseTextIsTheInput()
        {
            TreeNode tree = new RoslynSyntaxTreeBuilderCS().Parse(Base);

            // GetFullText must reproduce the input character for character, so the tree keeps all
            // whitespace and lines between declarations.
            Assert.Equal(Base, tree.GetFullText());
            Assert.Equal(Language.CSharp, ((FileDeclaration)tree.Declaration).FileLanguage);
            Assert.Contains("Shop", Names(tree));
            Assert.Contains("Cart", Names(tree));
            Assert.Contains("Add", Names(tree));
            Assert.IsType<MethodDeclaration>(Find(tree, "Add").Declaration);
            // A class declaration carries the keyword "class" as its Alias.
            Assert.Equal("class", Find(tree, "Cart").Declaration.Alias);
        }

        [Fact]
        public void ParsesVisualBasicIntoDeclarationsWhoseTextIsTheInput()
        {
            string code =
@"Imports System

Namespace Shop
    Public Class Cart
        Private mCount As Integer

        Public Sub Add(item As Integer)
            Console.WriteLine(item)
        End Sub

        Public Function Count() As Integer
            Return mCount
        End Function
    End Class
End Namespace
";
            TreeNode tree = new RoslynSyntaxTreeBuilderVB().Parse(code);

            Assert.Equal(code, tree.GetFullText());
            Assert.Equal(Language.VB, ((FileDeclaration)tree.Declaration).FileLanguage);
            Assert.Contains("Cart", Names(tree));
            Assert.Contains("Add", Names(tree));
            Assert.Contains("Count", Names(tree));
        }

        [Fact]
        public void AVisualBasicFieldDeclaringSeveralNamesKeepsThemAll()
        {
            string code =
@"Public Class Point
    Private mX, mY As Integer
End Class
";
            TreeNode tree = new RoslynSyntaxTreeBuilderVB().Parse(code);

            // A VB field that declares two names stays a single declaration, whose identifier
            // joins both names with ", ".
            Assert.Contains("mX, mY", Names(tree));
        }

        [Fact]
        public void TwoWayDiffFindsAddedDeletedChangedAndMoved()
        {
            // The destination drops Remove, edits Add's body, cuts Count from the top of Cart and
            // re-adds it at the end unchanged, and adds a field mName after it.
            string dst = Replace(Base, "        void Remove(int item) { }\n", "");
            dst = Replace(dst, "Console.WriteLine(item);", "Console.WriteLine(item + 1);");
            dst = Replace(dst, "        int Count() { return 1; }\n\n", "");
            dst = Replace(dst, "    }\n}", "\n        int Count() { return 1; }\n\n        string mName = \"cart\";\n    }\n}");

            DiffTree diff = Diff(Base, dst);

            Assert.Equal(new[] { "mName" }, diff.Differences.Added.Select(d => d.Declaration.Identifier));
            Assert.Equal(new[] { "Remove" }, diff.Differences.Deleted.Select(d => d.Declaration.Identifier));
            Assert.Contains("Add", diff.Differences.Modified.Select(d => d.Declaration.Identifier));
            DiffMoved moved = Assert.Single(diff.Differences.Moved);
            Assert.Equal("Count", moved.Declaration.Identifier);
            // Count is reported as moved with PositionChanged only, since its text and name are
            // unchanged.
            Assert.Equal(MovedType.PositionChanged, moved.MovedType);
        }

        [Fact]
        public void RenamedMethodWithTheSameBodyIsMatchedAsRenamed()
        {
            // Only the name changes. The engine pairs Append with Add, reports nothing as added or
            // deleted, and gives one moved entry whose flags include Renamed.
            DiffTree diff = Diff(Base, Replace(Base, "void Add(int item)", "void Append(int item)"));

            Assert.Empty(diff.Differences.Added);
            Assert.Empty(diff.Differences.Deleted);
            DiffMoved moved = Assert.Single(diff.Differences.Moved);
            Assert.Equal("Append", moved.Declaration.Identifier);
            Assert.Equal("Add", moved.BaseDeclaration.Identifier);
            Assert.True(MovedTypesOperator.ContainsAny(moved.MovedType, MovedType.Renamed));
        }

        [Fact]
        public void PureReformatIsNotAChangeWhenFormatIsIgnored()
        {
            // Count's one-line body is spread over four lines with the same tokens.
            string reformatted = Replace(Base, "int Count() { return 1; }", "int Count()\n        {\n            return 1;\n        }");

            IFormatter formatter = FormatterFactory.GetFormatter(Language.CSharp);
            Assert.NotNull(formatter);
            // With the C# formatter and format changes excluded, the reformat is not a
            // modification; including format changes makes Count the one modified declaration. A
            // formatter exists for VB but not for Java.
            Assert.Empty(Diff(Base, reformatted, formatter, false).Differences.Modified);
            Assert.Single(Diff(Base, reformatted, formatter, true).Differences.Modified);
            Assert.NotNull(FormatterFactory.GetFormatter(Language.VB));
            Assert.Null(FormatterFactory.GetFormatter(Language.Java));
        }

        [Fact]
        public void TextComparerHonoursIndentEmptyLinesAndFormatSettings()
        {
            // The second Settings argument is the same flag that Diff passes as
            // includeFormatChanges.
            TextComparer.Settings strict = new TextComparer.Settings(4, true);
            string text = "a();\n\tb();\n";
            string indented = "    a();\n        b();\n";

            // Under IgnoreIndent the tab-indented and space-indented texts compare equal, but with
            // CompareOptions.None they differ.
            Assert.True(TextComparer.Compare(text, indented, CompareOptions.IgnoreIndent, strict, null));
            Assert.False(TextComparer.Compare(text, indented, CompareOptions.None, strict, null));
            Assert.True(TextComparer.Compare(text, "\n" + text + "\n\n", CompareOptions.IgnoreEmptyLines, strict, null));
            // With the flag false, leading spaces and trailing blank lines are ignored even under
            // CompareOptions.None, yet a changed token such as 1 versus 2 still makes the texts
            // differ.
            Assert.True(TextComparer.Compare("  a(1);\n\n", "a(1);", CompareOptions.None,
                new TextComparer.Settings(4, false), null));
            Assert.False(TextComparer.Compare("a(1);", "a(2);", CompareOptions.None,
                new TextComparer.Settings(4, false), null));
        }

        static DiffTree Diff(string src, string dst)
        {
            // Defaults to no formatter with format changes included.
            return Diff(src, dst, null, true);
        }

        static DiffTree Diff(string src, string dst, IFormatter formatter, bool includeFormatChanges)
        {
            // One builder instance parses both texts.
            IParser parser = new RoslynSyntaxTreeBuilderCS();
            DiffTree diff = new DiffTree(parser.Parse(src), parser.Parse(dst),
                new TextComparer.Settings(4, includeFormatChanges), formatter);
            // Diff() runs the comparison; Differences is read by callers only after this call.
            diff.Diff();
            return diff;
        }
    }
}
