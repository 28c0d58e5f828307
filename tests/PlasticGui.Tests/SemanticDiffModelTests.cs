/*
 * Checks the diff-side GUI models fed by a two-way semantic diff of the shared C# sample. The
 * first test writes source and destination files to a temporary folder and turns them into tool
 * arguments for a DiffController. It then computes the diff from the file texts and feeds it to
 * the icon calculator, the differences tree builder, the header printers and the icon lookup. The
 * second test diffs strings in memory to check the flags on a declaration that is both moved and
 * edited. Base and Replace come from SemanticEngineTests through the static using.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui;
using Codice.CM.SemanticMerge.Gui.Controller;
using Codice.CM.SemanticMerge.Gui.Model;
using Codice.Tree;
using XDiffGui.Semantic;
using Xunit;

using static PlasticGui.Tests.SemanticEngineTests;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Putting both this class and SemanticMergeModelTests in the "ConfigFolder" collection means
    /// xUnit does not run them in parallel with each other.
    /// </summary>
    [Collection("ConfigFolder")]
    public class SemanticDiffModelTests
    {
        /// <summary>
        /// The path embeds a new GUID in "N" format (32 hex digits, no dashes), so each test
        /// instance writes to its own folder; only a test that uses it creates the folder.
        /// </summary>
        readonly string mDir = Path.Combine(Path.GetTempPath(), "semdiff-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void DiffWindowIconsAndDifferencesTreeComeFromADiff()
        {
            Directory.CreateDirectory(mDir);
            File.WriteAllText(Path.Combine(mDir, "src.cs"), Base);
            // The destination changes Count's body from return 1 to return 2 and swaps Remove for
            // a Name property, so the diff holds one modified, one deleted and one added
            // declaration.
            File.WriteAllText(Path.Combine(mDir, "dst.cs"), Replace(Replace(Base, "return 1;", "return 2;"),
                "        void Remove(int item) { }\n", "        string Name { get; set; }\n"));

            // Only -s and -d are given, so the tool info describes a two-way diff with no base
            // file.
            SemanticToolInfo toolInfo = CommandLineInfoParser.GetSemanticToolInfo(
                new SemanticCommandLineArguments(new string[] {
                    "-s=" + Path.Combine(mDir, "src.cs"), "-d=" + Path.Combine(mDir, "dst.cs") }, 0));
            DiffController controller = new DiffController(toolInfo,
                ParserUtils.InitParser(toolInfo.FileLanguage, toolInfo.ParserRunnerInfo, toolInfo.IsExternalParserLogEnabled),
                new ExternalDiffToolExecutor(toolInfo.ExternalDiffTool));
            controller.BuildMergeSource();

            // The diff is computed again from the file texts rather than taken from the
            // controller; the controller is used afterwards only for its HeaderPrinter.
            SemanticDiffInfo diff = SemanticDiffInfoCalculator.CalculateDifferences(
                File.ReadAllText(Path.Combine(mDir, "src.cs")), File.ReadAllText(Path.Combine(mDir, "dst.cs")),
                LanguageInfo.GetLanguageInfo("dst.cs"), toolInfo.TextSettings);

            // Icons are split by pane: deletions go on the left and are matched on the removed
            // declaration's start line, while additions and changes go on the right.
            DiffIcons icons = DiffIconsCalculator.CalculateDiffIcons(
                diff.DiffResult, diff.DstTree.Declaration.FileIdentifier);
            Declaration removed = diff.DiffResult.Deleted[0].Declaration;
            Declaration added = diff.DiffResult.Added[0].Declaration;
            Assert.Equal("Remove", removed.Identifier);
            Assert.Contains(icons.Left, i => i.IconType == DiffIconType.Deleted &&
                i.DeclarationRange.StartLine == removed.LocationSpan.StartLine);
            Assert.Contains(icons.Right, i => i.IconType == DiffIconType.Added &&
                i.DeclarationRange.EndLine == added.LocationSpan.EndLine);
            Assert.Contains(icons.Right, i => i.IconType == DiffIconType.Changed && i.Declaration.Identifier == "Count");

            List<DifferenceCategory> categories = DifferencesTreeBuilder.BuildDifferencesCategories(diff.DiffResult);
            // The categories are expected in the fixed order Added, Changed, Deleted, not in the
            // order the declarations appear in the file.
            Assert.Equal(new[] { "Added", "Changed", "Deleted" },
                categories.ConvertAll(c => DifferenceCategory.GetCategoryName(c.Type)));

            Declaration count = diff.DiffResult.Modified[0].Declaration;
            // The controller's C# printer adds the parameter list and return type, while the
            // printer for Language.External prints only the kind and the name.
            Assert.Equal("[method] Count () : int", controller.HeaderPrinter.Print(count));
            Assert.Equal("[method] Count", HeaderPrinterFactory.CreateHeaderPrinter(Language.External).Print(count));
            Assert.Equal(DotNetIcons.Name.Method, DotNetIcons.GetIcon(count));
            Assert.Contains(Language.CSharp, GetSemanticSupportedLanguages.ForPlatform());
        }

        [Fact]
        public void MovedAndChangedDeclarationGetsBothIconTypes()
        {
            // Count is cut from the top of Cart and reinserted after Remove with body return 5, so
            // it is both moved and changed.
            string moved = Replace(Replace(Base, "        int Count() { return 1; }\n\n", ""),
                "        void Remove(int item) { }\n", "        void Remove(int item) { }\n\n        int Count() { return 5; }\n");

            SemanticDiffInfo diff = SemanticDiffInfoCalculator.CalculateDifferences(
                Base, moved, LanguageInfo.GetLanguageInfo("cart.cs"), new TextComparer.Settings(4, false));
            DiffIcons icons = DiffIconsCalculator.CalculateDiffIcons(diff.DiffResult, diff.DstTree.Declaration.FileIdentifier);

            // Assert.Single requires exactly one right-side icon whose flags include Moved. Its
            // flags must equal Moved | Changed and must not include Renamed, since the name stays
            // Count.
            DiffIcon icon = Assert.Single(icons.Right, i => DiffIconTypesOperator.ContainsAny(i.IconType, DiffIconType.Moved));
            Assert.Equal(DiffIconType.Moved | DiffIconType.Changed, icon.IconType);
            Assert.False(DiffIconTypesOperator.ContainsAny(icon.IconType, DiffIconType.Renamed));
        }
    }
}
