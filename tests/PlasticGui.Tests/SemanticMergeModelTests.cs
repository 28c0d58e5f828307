/*
 * Checks the merge GUI models fed by a three-way semantic merge. Merge writes base, source and
 * destination files into a temporary folder, turns them into tool arguments, and drives a
 * MergeController through its build, diff, merge and drawing steps in order. Each test then checks
 * one model read from that controller: conflict containers and navigation, the virtual-line
 * mapping that aligns the three panes, the coloured regions and icons, the move-move explanation
 * trees, or the marker left by a deleted declaration. BothChanged builds contributors that edit
 * Count and Remove in the shared Base sample.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui;
using Codice.CM.SemanticMerge.Gui.Controller;
using Codice.CM.SemanticMerge.Gui.Model;
using Codice.CM.SemanticMerge.Gui.Model.Sync;
using Codice.Tree;
using XDiffGui.Semantic;
using Xunit;

using static PlasticGui.Tests.SemanticEngineTests;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Sharing the "ConfigFolder" collection with SemanticDiffModelTests keeps these tests from
    /// running in parallel with those.
    /// </summary>
    [Collection("ConfigFolder")]
    public class SemanticMergeModelTests
    {
        /// <summary>
        /// The GUID suffix gives each test instance its own folder; Merge creates it.
        /// </summary>
        readonly string mDir = Path.Combine(Path.GetTempPath(), "semmodel-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Uses the shared Base text as the common ancestor.
        /// </summary>
        internal static MergeController Merge(string dir, string src, string dst)
        {
            return Merge(dir, Base, src, dst);
        }

        internal static MergeController Merge(string dir, string baseText, string src, string dst)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "base.cs"), baseText);
            File.WriteAllText(Path.Combine(dir, "src.cs"), src);
            File.WriteAllText(Path.Combine(dir, "dst.cs"), dst);

            // -r names result.cs as the result path; the file is not written here.
            SemanticToolInfo toolInfo = CommandLineInfoParser.GetSemanticToolInfo(
                new SemanticCommandLineArguments(new string[] {
                    "-s=" + Path.Combine(dir, "src.cs"), "-d=" + Path.Combine(dir, "dst.cs"),
                    "-b=" + Path.Combine(dir, "base.cs"), "-r=" + Path.Combine(dir, "result.cs") }, 0));

            // The colours come from ColorConfiguration.Value, and the drawing tests compare region
            // borders against that same configuration.
            MergeController controller = new MergeController(
                toolInfo,
                ParserUtils.InitParser(toolInfo.FileLanguage, toolInfo.ParserRunnerInfo, toolInfo.IsExternalParserLogEnabled),
                ColorConfiguration.Value,
                new Automatic3WayMergeExecutor());
            // These five calls run in order: build the merge source from the files, diff each
            // contributor against base, compute the merge, then compute the drawing info. Tests
            // read MergeResult, DrawingInfo and the conflict containers only after all five have
            // run.
            controller.BuildMergeSource();
            controller.BuildSrcDiffs();
            controller.BuildDstDiffs();
            controller.CalculateMerge();
            controller.CalculateMergeDrawing();
            return controller;
        }

        internal static string BothChanged(string count, string remove)
        {
            // Passing "return 1;" or the original Remove text leaves that method as it is in base.
            return Replace(Replace(Base, "return 1;", count), "void Remove(int item) { }", remove);
        }

        [Fact]
        public void ConflictListIsBuiltAndNavigatedFromAMerge()
        {
            // Both sides change Count and Remove differently, so two conflict containers are
            // expected, Count first and then Remove, each of kind ChangedBothContributors.
            MergeController controller = Merge(mDir,
                BothChanged("return 2;", "void Remove(int item) { item--; }"),
                BothChanged("return 3;", "void Remove(int item) { item++; }"));

            List<ConflictContainer> containers = controller.GetConflictContainers();
            Assert.Equal(2, containers.Count);
            Assert.Contains("Count", containers[0].Header);
            Assert.Contains("Remove", containers[1].Header);
            Assert.Equal(ConflictType.ChangedBothContributors,
                ConflictTypeResolver.GetConflictKind(containers[0].ConflictList[0]));
            Assert.False(string.IsNullOrEmpty(
                ConflictTypeResolver.GetConflictDescription(containers[0].ConflictList[0])));

            // The navigation takes the containers, the three-way mapping and the result tree.
            ConflictNavigation navigation = new ConflictNavigation();
            navigation.UpdateConflicts(containers, controller.DrawingInfo.Mapping, controller.GetResultTree());
            Assert.Same(containers[0], navigation.FirstConflict());
            Assert.Same(containers[1], navigation.NextConflict());
            // NextConflict on the last container stays on it without wrapping, and
            // PreviousConflict then steps back to Count.
            Assert.Same(containers[1], navigation.NextConflict());
            Assert.Same(containers[0], navigation.PreviousConflict());

            // Expected size string for the two unsolved conflicts.
            Assert.Equal("1,1", ConflictsSizeCalculator.GetConflictsSizeStr(controller.MergeResult.GetUnsolvedConflicts()));

            // Resolving Remove with the source text leaves only Count open. Because navigation is
            // already on Count, no later unsolved conflict exists, and SelectConflict still
            // returns Count.
            controller.DoMerge(containers[1].ConflictList[0], "        void Remove(int item) { item--; }\n");
            Assert.Equal(1, controller.NumUnsolvedConflicts);
            Assert.Null(navigation.NextUnsolvedConflict());
            Assert.Same(containers[0], navigation.SelectConflict());
        }

        [Fact]
        public void PanesAreSynchronisedOnTheDeclarationRanges()
        {
            // The source also inserts a Size method before Add, so every source line after it sits
            // one line lower than in base and destination.
            MergeController controller = Merge(mDir,
                Replace(BothChanged("return 2;", "void Remove(int item) { }"),
                    "        void Add", "        int Size() { return 0; }\n        void Add"),
                BothChanged("return 3;", "void Remove(int item) { }"));

            // The three lists have one entry per virtual row and equal lengths. An entry is the
            // pane's physical line, or 0 where that pane has only a filler row, as the Size row
            // shows below.
            ThreeWayVirtualLinesMapping mapping = controller.DrawingInfo.Mapping;
            Assert.Equal(mapping.Base.Count, mapping.Src.Count);
            Assert.Equal(mapping.Base.Count, mapping.Dst.Count);

            ContributorDeclarationRanges countRanges = DeclarationRangesCalculatorByConflict
                .GetContributorDeclarationRanges(controller.GetConflictContainers()[0].ConflictList[0], mapping);
            Assert.Equal(6, countRanges.Source.StartLine);
            Assert.Equal(6, countRanges.Base.StartLine);
            Assert.Equal(6, countRanges.Destination.StartLine);

            ContributorDeclarationRanges removeRanges;
            ResultDeclarationRange resultRange;
            DeclarationRangesCalculatorByLine.GetDeclarationRanges(controller.GetFileTrees(), mapping,
                SyncDeclarationFrom.Source, 14, out removeRanges, out resultRange);
            Assert.Equal("Remove", removeRanges.Declaration.Identifier);
            Assert.Equal(13, removeRanges.Source.StartLine);
            Assert.Equal(12, removeRanges.Base.StartLine);
            Assert.Equal(12, removeRanges.Destination.StartLine);
            Assert.Equal("Remove", resultRange.Declaration.Identifier);

            int syncLine = DeclarationSynchronizerCalculator.GetSyncLinePosition(
                removeRanges.Source, removeRanges.Base, removeRanges.Destination);
            Assert.Equal(5, syncLine);
            Assert.Equal(9, DeclarationSynchronizerCalculator.GetSyncTopLinePosition(14, syncLine));

            int sizeLine = mapping.Src.IndexOf(9);
            Assert.Equal(0, mapping.Base[sizeLine]);
            Assert.Equal(0, mapping.Dst[sizeLine]);
            Assert.Equal(8, XDiffGui.TopLineSynchronizer.GetPhysicalTopLine(mapping.Base, sizeLine, true));
            Assert.Equal(9, XDiffGui.TopLineSynchronizer.GetPhysicalTopLine(mapping.Src, sizeLine, true));
        }

        [Fact]
        public void TopLineStaysOnTheRealLineWhenOnlyBlankLinesFollow()
        {
            // Six real lines are followed by six filler entries.
            List<int> mapping = new List<int> { 1, 2, 3, 4, 5, 6, 0, 0, 0, 0, 0, 0 };

            Assert.Equal(4, XDiffGui.TopLineSynchronizer.GetPhysicalTopLine(mapping, 3, false));
        }

        [Fact]
        public void MergeDrawingInfoMarksConflictsChangesAndIcons()
        {
            MergeController controller = Merge(mDir,
                Replace(BothChanged("return 2;", "void Remove(int item) { }"),
                    "Console.WriteLine(item);", "Console.WriteLine(item + 1);"),
                Replace(BothChanged("return 3;", "void Remove(int item) { }"),
                    "        void Remove(int item) { }\n", ""));

            DrawingInfo drawingInfo = controller.DrawingInfo;
            ArgbColor conflictColor = ColorConfiguration.Value.MergeManualConflictColor;
            Assert.Contains(drawingInfo.MergeRegions.Src, r => r.InitialLine == 6 && conflictColor.Equals(r.BorderColor));
            Assert.Contains(drawingInfo.MergeRegions.Dst, r => r.InitialLine == 6 && conflictColor.Equals(r.BorderColor));
            Assert.Contains(drawingInfo.MergeRegions.Src, r => r.InitialLine == 10 && r.EndLine == 11 && r.BorderColor == null);
            Assert.Contains(drawingInfo.MergeRegions.Base, r => r.InitialLine == 12 && r.EndLine == 14);
            Assert.Contains(drawingInfo.MergeRegions.Dst, r => r.InitialLine == 12 && r.IsSingleLineRegion);
            Assert.Contains(0, drawingInfo.Mapping.Dst);

            Assert.Contains(drawingInfo.MergeIcons.Src, i => i.IconType == DiffIconType.Changed && i.Declaration.Identifier == "Add");
            Assert.Contains(drawingInfo.MergeIcons.Result, i => i.IconType == DiffIconType.Changed && i.Declaration.Identifier == "Count");

            XDiffGui.Drawing.TextBoxDrawingInfo baseDrawingInfo = TextBoxDrawingInfoCalculator.CalculateTextBoxDrawingInfo(
                drawingInfo.MergeRegions.Base, drawingInfo.InsideLineRegions.Base, drawingInfo.Mapping.Base);
            Assert.Equal(conflictColor, baseDrawingInfo.GetTextRegion(6).BorderColor);
            Assert.NotNull(baseDrawingInfo.GetTextRegion(13));
            Assert.Null(baseDrawingInfo.GetTextRegion(2));

            ResultRegionsUpdater.AddLines(
                drawingInfo.MergeRegions.Result, drawingInfo.InsideLineRegions.Result, 8, 0, 2);
            Assert.Contains(drawingInfo.MergeRegions.Result, r => r.InitialLine == 12 && r.EndLine == 13);
            Assert.Contains(drawingInfo.MergeRegions.Result, r => r.InitialLine == 6 && r.EndLine == 7);
        }

        /// <summary>
        /// Prints an identifier followed by its children in parentheses, separated by commas,
        /// recursively; a leaf prints only its identifier. A root with an empty identifier yields
        /// strings that start with "(", as in the expected explanations below.
        /// </summary>
        static string Shape(TreeNode node)
        {
            string result = node.Declaration.Identifier;
            if (!node.HasChildren)
                return result;

            List<string> children = new List<string>();
            foreach (TreeNode child in node.Children)
                children.Add(Shape(child));
            return result + "(" + string.Join(",", children) + ")";
        }

        [Fact]
        public void CycleMoveIsExplainedWithTheContextOfEachContributor()
        {
            // The doubled braces escape literal braces for string.Format. Base has classes A and B
            // side by side. The source nests B inside A and the destination nests A inside B, so
            // each side moves one class into the other. The chained Replace calls indent the
            // nested class by four more spaces.
            const string Classes = "namespace Shop\n{{\n{0}}}\n";
            const string A = "    class A\n    {{\n        int X() {{ return 1; }}\n{0}    }}\n";
            const string B = "    class B\n    {{\n        int Y() {{ return 2; }}\n{0}    }}\n";
            MergeController controller = Merge(mDir,
                string.Format(Classes, string.Format(A, "") + "\n" + string.Format(B, "")),
                string.Format(Classes, string.Format(A, "\n" + string.Format(B, "").Replace("\n    ", "\n        ").Replace("    class", "        class"))),
                string.Format(Classes, string.Format(B, "\n" + string.Format(A, "").Replace("\n    ", "\n        ").Replace("    class", "        class"))));

            // Exactly one conflict is expected, of kind MovedBothContributorsCycle.
            Conflict conflict = Assert.Single(controller.MergeResult.Conflicts);
            Assert.Equal(ConflictType.MovedBothContributorsCycle, ConflictTypeResolver.GetConflictKind(conflict));

            SemanticMergeSource.FileTrees trees = controller.GetFileTrees();
            // Each explanation tree shows a contributor's own nesting of A and B, with "..."
            // standing for the elided siblings.
            MoveMoveExplanation explanation = MoveMoveExplanationBuilder.GetMoveExplanation(
                trees.Src, trees.Base, trees.Dst, (MovedMovedConflict)conflict);
            Assert.Equal("(Shop(A(...,X,B(Y))))", Shape(explanation.SourceTree));
            Assert.Equal("(Shop(...,A(X),B(Y)))", Shape(explanation.BaseTree));
            Assert.Equal("(Shop(B(...,Y,A(X))))", Shape(explanation.DestinationTree));
        }

        [Fact]
        public void DeletedDeclarationIsShownAsAMarkerWhereItWas()
        {
            // The source deletes Remove and the destination edits its body.
            MergeController controller = Merge(mDir,
                Replace(Base, "        void Remove(int item) { }\n", ""),
                Replace(Base, "void Remove(int item) { }", "void Remove(int item) { item++; }"));

            Conflict conflict = Assert.Single(controller.GetConflictContainers()).ConflictList[0];
            Assert.Equal(ConflictType.DeletedOnSourceChangedOnDestination, ConflictTypeResolver.GetConflictKind(conflict));

            ContributorDeclarationRanges ranges = DeclarationRangesCalculatorByConflict.GetContributorDeclarationRanges(
                conflict, controller.DrawingInfo.Mapping);
            Assert.Equal(12, ranges.Base.StartLine);
            Assert.Equal(12, ranges.Destination.StartLine);
            // The source has no Remove, so its range collapses to a single line at the place the
            // declaration was.
            Assert.Equal(ranges.Source.StartLine, ranges.Source.EndLine);

            // The source pane has exactly one region: a single-line marker with the
            // manual-conflict border colour.
            ColorTextRegion marker = Assert.Single(controller.DrawingInfo.MergeRegions.Src);
            Assert.True(marker.IsSingleLineRegion);
            Assert.Equal(ColorConfiguration.Value.MergeManualConflictColor, marker.BorderColor);
        }
    }
}
