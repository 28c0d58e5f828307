/*
 * Parses a short C source with the parser from ParserFactory and checks two things. The node texts
 * join back into the exact input. The root has exactly five children, whose identifiers run in
 * source order. The comments and blank lines add no top-level node of their own.
 */
using System.Collections.Generic;

using Codice.CM.SemanticMerge;
using Codice.Tree;
using Xunit;

namespace PlasticGui.Tests
{
    public class CParserTests
    {
        const string Code =
            "#include <stdio.h>\n" +
            "#define MAX 10\n" +
            "\n" +
            "/* a point */\n" +
            "struct point\n" +
            "{\n" +
            "    int x;\n" +
            "    int y;\n" +
            "};\n" +
            "\n" +
            "typedef struct point point_t;\n" +
            "\n" +
            "// adds two numbers\n" +
            "int add(int a, int b)\n" +
            "{\n" +
            "    return a + b + MAX;\n" +
            "}\n";

        [Fact]
        public void CCodeBecomesATreeWithTheSameText()
        {
            IParser parser = ParserFactory.GetParser(Language.C, false);

            TreeNode root = parser.Parse(Code);

            // The round trip means comments, whitespace and preprocessor lines are all kept
            // somewhere in the tree.
            Assert.Equal(Code, root.GetFullText());

            List<string> names = new List<string>();
            foreach (TreeNode child in root.Children)
                names.Add(child.Declaration.Identifier);

            // The include is named by its bracketed header, the typedef by its new name point_t.
            Assert.Equal(new List<string> { "<stdio.h>", "MAX", "point", "point_t", "add" }, names);
        }
    }
}
