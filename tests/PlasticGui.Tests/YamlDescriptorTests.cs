/*
 * Tests that a YAML descriptor, together with source text, builds a declaration tree. A descriptor
 * whose spans do not rebuild the text exactly marks the file as unrebuilt.
 */
using Codice.CM.SemanticMerge;
using Codice.Tree;
using Xunit;

namespace PlasticGui.Tests
{
    public class YamlDescriptorTests
    {
        /// <summary>
        /// 34 characters: "unit a;\n" fills offsets 0–7, "proc one { }\n" fills 8–20, and "proc two
        /// { }\n" fills 21–33.
        /// </summary>
        const string Code = "unit a;\nproc one { }\nproc two { }\n";

        /// <summary>
        /// secondStart sets where the second proc's span begins. The first span [0, 20] ends at
        /// offset 20, and the empty footer span [34, 33] follows the end.
        /// </summary>
        static string Descriptor(int secondStart)
        {
            return
                "type : file\n" +
                "name : sample\n" +
                "locationSpan : {start: [1, 0], end: [3, 12]}\n" +
                "footerSpan : [34, 33]\n" +
                "parsingErrorsDetected : false\n" +
                "children :\n" +
                "  - type : proc\n" +
                "    name : one\n" +
                "    locationSpan : {start: [1, 0], end: [2, 12]}\n" +
                "    span : [0, 20]\n" +
                "  - type : proc\n" +
                "    name : two\n" +
                "    locationSpan : {start: [3, 0], end: [3, 12]}\n" +
                "    span : [" + secondStart + ", 33]\n";
        }

        [Fact]
        public void DescriptorAndSourceBecomeADeclarationTree()
        {
            // A start of 21 makes the spans contiguous, so together they reproduce Code exactly.
            TreeNode root = Parse(Descriptor(21));

            Assert.Equal(Code, root.GetFullText());
            Assert.Equal(new[] { "one", "two" }, ExternalParserTests.GetChildNames(root));
            Assert.Equal("proc", root.Children[1].Declaration.Alias);
            Assert.False(((FileDeclaration)root.Declaration).IsUnrebuiltFile);
        }

        [Fact]
        public void DescriptorThatDoesNotRebuildTheTextMarksTheFileUnrebuilt()
        {
            // A start of 25 leaves offsets 21–24 in no span, so the text cannot be rebuilt from
            // the descriptor.
            TreeNode root = Parse(Descriptor(25));

            Assert.True(((FileDeclaration)root.Declaration).IsUnrebuiltFile);
        }

        static TreeNode Parse(string descriptor)
        {
            FileDescriptor fileDescriptor = YamlTreeDescriptorParser.Get().ParseDescriptor(descriptor);
            return new ExternalSyntaxTreeBuilder(false).Parse(Code, fileDescriptor);
        }
    }
}
