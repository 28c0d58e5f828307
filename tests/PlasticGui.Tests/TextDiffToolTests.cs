/*
 * Exercises the text diff window's calculation helpers: block and inside-line differences with
 * move detection, navigation between differences, line terminators, symbolic-name parsing and the
 * big-file check. WithConfigFolder writes one config file into a new temporary folder and points
 * PLASTIC_CONFIG_FOLDER there while the delegate runs. Afterwards it restores the old value and
 * deletes the folder, even if the delegate throws. The ConfigFolder collection keeps tests that
 * swap this variable from running at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using XDiffGui;
using XDiffGui.Semantic;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class TextDiffToolTests
    {
        internal static void WithConfigFolder(string file, string text, Action test)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), text);

            // The previous value may be null, and setting null removes the variable again.
            string previous = Environment.GetEnvironmentVariable("PLASTIC_CONFIG_FOLDER");
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", folder);
            try
            {
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", previous);
                Directory.Delete(folder, true);
            }
        }

        class Navigator : IDifferencesNavigator
        {
            /// <summary>
            /// Starts at -2 so a test can tell whether SetCurrentDifference was ever called.
            /// </summary>
            internal int Current = -2;

            public void SetCurrentDifference(int difference)
            {
                Current = difference;
            }

            public void GoToLine(int line)
            {
            }
        }

        const string MovedBlock = "int a = 1;\nint b = 2;\nint c = 3;\n";
        const string Middle = "one();\ntwo();\nthree();\nfour();\nfive();\nsix();\n";

        [Fact]
        public void TextDiffFindsTheMovedBlockAndNavigatesItsDifferences()
        {
            WithConfigFolder("mergetool.conf", "movedetectionminlines=3\n", () =>
            {
                string left = MovedBlock + Middle;
                // The left side is the block followed by Middle. The right side is Middle with
                // "two();" edited, followed by the block.
                string right = Middle.Replace("two();", "twice();") + MovedBlock;

                DiffRegions diffRegions = new DiffRegions();
                DiffInsideLineRegions insideLineRegions = new DiffInsideLineRegions();
                MoveDrawingInfo moveDrawingInfo = new MoveDrawingInfo();
                TextBlockDiffsCalculator.GenerateTextBlockDiffs(
                    diffRegions, insideLineRegions, moveDrawingInfo,
                    new DiffComparableContent(DiffContent.Build(left), ComparisonMethodTypes.RecognizeAll),
                    new DiffComparableContent(DiffContent.Build(right), ComparisonMethodTypes.RecognizeAll),
                    ComparisonMethodTypes.RecognizeAll, left, 0, right, 0,
                    ColorConfiguration.Value.SourceColor, ColorConfiguration.Value.DestinationColor);

                // Inside-line keys 0 to 2 are the moved block's lines and key 4 is "two();".
                // Against "twice();" the common prefix "tw" gives InitialColumn 2, and the shared
                // "();" ending puts the right side's changed part ending at column 5.
                Assert.Equal(3, diffRegions.Left.Count);
                Assert.Equal(new[] { 0, 1, 2, 4 }, insideLineRegions.Left.Keys);
                Assert.Equal(2, insideLineRegions.Left[4][0].InitialColumn);
                Assert.Equal(5, insideLineRegions.Right[1][0].EndColumn);
                XDiffIcon icon = Assert.Single(moveDrawingInfo.XDiffIcons);
                Assert.Equal(MovedBlock, icon.Content.Left);
                Assert.Equal(MovedBlock, icon.Content.Right);
                ColorTextRegion movedLeft = Assert.Single(moveDrawingInfo.Regions.Left);
                ColorTextRegion movedRight = Assert.Single(moveDrawingInfo.Regions.Right);
                Assert.Equal(0, movedLeft.InitialLine);
                Assert.Equal(6, movedRight.InitialLine);

                DiffSplitterDrawingInfo splitter = new DiffSplitterDrawingInfo {
                    IsSemanticDiff = true, MovedRegions = moveDrawingInfo.Regions };
                // Only one moved region is found on each side, and with semantic drawing on, the
                // splitter must pair them as a move.
                Assert.True(DiffSplitterDrawingInfo.AreMovedRegions(splitter, movedLeft, movedRight));

                DiffDrawingInfo drawingInfo = new DiffDrawingInfo { DiffRegions = diffRegions };
                // The state is the second of three differences. Placing the caret on the end line
                // of right region 1 should keep the navigator on difference 1, and the diff action
                // with 1 then moves it to 0.
                DifferenceNavigation navigation = new DifferenceNavigation { CurrentDifference = 1, DifferencesCount = 3 };
                Navigator navigator = new Navigator();
                NaturalDifferencesNavigation.UpdateCurrentDifference(
                    navigation, navigator, drawingInfo, true, diffRegions.Right[1].EndLine);
                Assert.Equal(1, navigator.Current);
                NaturalDifferencesNavigation.SetupNavigationAfterDiffAction(navigation, navigator, 1);
                Assert.Equal(0, navigator.Current);
            });
        }

        [Fact]
        public void LineTerminatorsSpecsAndBigFilesOfTheDiffWindow()
        {
            string text = "a\r\nb\nc";
            LineTerminators terminators = LineTerminators.Build(text, LineRangeFinder.Find(text));
            Assert.Equal("\r\n", terminators.Get(0));
            Assert.Equal("\n", terminators.Get(1));
            Assert.Equal("", terminators.Get(2));
            terminators.InsertLines(1, 1);
            Assert.Equal("\r\n", terminators.Get(1));
            Assert.Equal("\n", terminators.Get(2));

            // The common path is the part before '#' when both names share it, and null when they
            // differ. The contributor specs are the parts after '#'.
            Assert.Equal("/src/cart.cs", SymbolicNameParser.GetCommonPath("/src/cart.cs#cs:4", "/src/cart.cs#br:/main"));
            Assert.Null(SymbolicNameParser.GetCommonPath("/src/cart.cs#cs:4", "/src/shop.cs#cs:5"));
            string leftSpec;
            string rightSpec;
            SymbolicNameParser.GetContributorSpecs("/src/cart.cs#cs:4", "/src/cart.cs#br:/main", out leftSpec, out rightSpec);
            Assert.Equal("cs:4", leftSpec);
            Assert.Equal("br:/main", rightSpec);

            // One checker serves both config folders and gives results no single fixed threshold
            // could give: 101 is big under one and 2097152 is not big under the other. The size
            // setting is therefore read when IsBigFile is called, not when the checker is built.
            IBigFileChecker checker = new BigFileChecker();
            WithConfigFolder("mergetool.conf", "big_file_size=100\n", () =>
            {
                // With big_file_size=100, only sizes above 100 count: 101 is big and 100 is not.
                Assert.True(checker.IsBigFile(".cs", 101));
                Assert.False(checker.IsBigFile(".cs", 100));
            });
            WithConfigFolder("mergetool.conf", "", () =>
                Assert.False(checker.IsBigFile(".cs", 2097152)));
        }
    }
}
