/*
 * Runs the Java, C++ and PHP parsers created by ParserUtils against a runner path named
 * ExternalParser under the test output directory. Each parse must reproduce the source text
 * exactly and list the expected top-level declarations in order. Java and C++ pass that path as
 * the first ParserRunnerInfo argument, PHP as the second. Each parser is disposed even when an
 * assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.SemanticMerge;
using Codice.Tree;
using Xunit;

namespace PlasticGui.Tests
{
    public class ExternalParserTests
    {
        static readonly string StandIn = Path.Combine(AppContext.BaseDirectory, "ExternalParser");

        /// <summary>
        /// The "}" inside a string must not close Shape early, or the top-level names would not be
        /// just Shape and Drawable.
        /// </summary>
        const string JavaCode =
            "package demo;\n" +
            "\n" +
            "// a shape\n" +
            "public class Shape extends Base\n" +
            "{\n" +
            "    String name = \"}\";\n" +
            "    int area() { return 0; }\n" +
            "}\n" +
            "\n" +
            "interface Drawable { void draw(); }\n";

        /// <summary>
        /// The include line comes back as a first child named header, ahead of geo and add.
        /// </summary>
        const string CppCode =
            "#include <string>\n" +
            "\n" +
            "namespace geo\n" +
            "{\n" +
            "    class Point { int x; };\n" +
            "}\n" +
            "\n" +
            "int add(int a, int b)\n" +
            "{\n" +
            "    return a + b;\n" +
            "}\n";

        /// <summary>
        /// The opening tag and block comment before greet come back as a first child named header.
        /// </summary>
        const string PhpCode =
            "<?php\n" +
            "/* greets */\n" +
            "function greet($name)\n" +
            "{\n" +
            "    return \"Hi {$name}\";\n" +
            "}\n" +
            "\n" +
            "class Greeter { }\n" +
            "?>\n";

        [Fact]
        public void JavaParserBuildsTheTreeThroughTheJavaRunner()
        {
            AssertParses(Language.Java, new ParserRunnerInfo(StandIn, null), JavaCode, "Shape", "Drawable");
        }

        [Fact]
        public void CppParserBuildsTheTreeThroughTheJavaRunner()
        {
            AssertParses(Language.CPlusPlus, new ParserRunnerInfo(StandIn, null), CppCode, "header", "geo", "add");
        }

        [Fact]
        public void PhpParserBuildsTheTreeThroughTheExternalRunner()
        {
            AssertParses(Language.PHP, new ParserRunnerInfo(null, StandIn), PhpCode, "header", "greet", "Greeter");
        }

        static void AssertParses(
            Language language, ParserRunnerInfo runnerInfo, string code, params string[] names)
        {
            IParser parser = ParserUtils.InitParser(language, runnerInfo, false);

            try
            {
                // The root's children are the top-level declarations only.
                TreeNode root = parser.Parse(code);

                // The full text of the tree must equal the input, whitespace and comments
                // included.
                Assert.Equal(code, root.GetFullText());
                Assert.Equal(new List<string>(names), GetChildNames(root));
            }
            finally
            {
                ParserUtils.DisposeParser(parser);
            }
        }

        /// <summary>
        /// Returns the identifier of each direct child in order; nested declarations are not
        /// visited.
        /// </summary>
        internal static List<string> GetChildNames(TreeNode root)
        {
            List<string> result = new List<string>();

            foreach (TreeNode child in root.Children)
                result.Add(child.Declaration.Identifier);

            return result;
        }
    }
}
