using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;
using MergetoolGui.Merge;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class TextMergeToolTests
    {
        readonly string mDir = Path.Combine(Path.GetTempPath(), "mergetool-" + Guid.NewGuid().ToString("N"));

        class ResultTextBox : IResultTextBoxModifier, IResultDrawingInfoChangeListener
        {
            internal readonly List<string> Lines;
            internal int Updates;

            internal ResultTextBox(string text)
            {
                Lines = new List<string>(text.Split('\n'));
                Lines.RemoveAt(Lines.Count - 1);
            }

            public void InsertTextToResult(int line, string text)
            {
                List<string> lines = new List<string>(text.Split('\n'));
                lines.RemoveAt(lines.Count - 1);
                Lines.InsertRange(line, lines);
            }

            public void RemoveResultTextBoxLines(int initialLine, int numLines)
            {
                Lines.RemoveRange(initialLine, numLines);
            }

            public void UpdateResultDrawingInfo(List<ColorTextRegion> resultRegions, MergeVirtualLinesMapping mapping)
            {
                Updates++;
            }
        }

        string Write(string name, string text)
        {
            string path = Path.Combine(mDir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ChosenContributorSolvesTheConflictAndTheResultIsSaved()
        {
            Directory.CreateDirectory(mDir);
            TextDiffToolTests.WithConfigFolder("mergetool.conf", "", () =>
            {
                MergeToolInfo info = MergeToolInfoCreator.BuildMergeToolInfo(new string[] {
                    "-s=" + Write("src.txt", "a\nsrc b\nc\nsrc d\ne\n"),
                    "-d=" + Write("dst.txt", "a\ndst b\nc\nd\ne\n"),
                    "-b=" + Write("base.txt", "a\nb\nc\nd\ne\n"),
                    "-r=" + Path.Combine(mDir, "result.txt"),
                    "-sn=/cart.txt#cs:2", "-dn=/cart.txt#br:/main" }, true);
                Assert.Equal("cs:2", MergeSpecFormatter.GetContributorSpec(info.Left.SymbolicName));
                Assert.Equal("br:/main", MergeSpecFormatter.GetContributorSpec(info.Right.SymbolicName));

                MergeCalculator calculator = new MergeCalculator(info, ColorConfiguration.Value);
                calculator.CalculateMerge(null);
                MergeDrawingInfo drawingInfo = calculator.MergeDrawingInfo;
                Assert.Equal(2, drawingInfo.Conflicts.Count);
                Assert.Equal(new[] { 0 }, drawingInfo.UnSolvedConflictsIndexes);
                Assert.Equal("a\nc\nsrc d\ne\n", calculator.ResultText);

                ConflictNavigation navigation = new ConflictNavigation();
                navigation.UpdateConflicts(drawingInfo.Conflicts, drawingInfo.UnSolvedConflictsIndexes);
                ConflictManagerInfo conflict = navigation.FirstManualConflict();
                Assert.Same(drawingInfo.Conflicts[0], conflict);
                Assert.True(navigation.IsCurrentConflictUnSolved());
                Assert.False(new ConflictState(conflict).SourceSelected);

                ResultTextBox resultTextBox = new ResultTextBox(calculator.ResultText);
                ConflictModifier modifier = new ConflictModifier(
                    drawingInfo.Conflicts, drawingInfo.Mapping,
                    calculator.SrcFile, calculator.BaseFile, calculator.DstFile,
                    resultTextBox, resultTextBox, drawingInfo.MergeRegions.Result, drawingInfo.RemovedResultLines);
                modifier.SelectContributor(true, (ContributorManagerInfo)conflict.Contributors[0], conflict);

                Assert.Equal(new[] { "a", "src b", "c", "src d", "e" }, resultTextBox.Lines);
                Assert.Equal(1, resultTextBox.Updates);
                Assert.True(new ConflictState(conflict).SourceSelected);
                Assert.True(navigation.SolveConflict());
                Assert.Equal(0, navigation.NumNotSolvedConflicts);
                Assert.Same(conflict, navigation.NextUnsolvedConflict());
                Assert.False(navigation.IsCurrentConflictUnSolved());

                string edited = Write("edited.txt", string.Join("\n", resultTextBox.Lines) + "\n");
                Assert.True(ContributorSaver.SaveFileAs(edited, info.ResultFile));
                Assert.Equal("a\nsrc b\nc\nsrc d\ne\n", File.ReadAllText(info.ResultFile));
            });
        }
    }
}
