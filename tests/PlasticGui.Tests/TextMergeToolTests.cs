/*
 * Drives the merge tool's model without a window: computing a three-way merge, navigating its
 * conflicts, choosing a contributor, saving the result, classifying a moved-text conflict and
 * checking command lines. ResultTextBox holds the result as a list of lines and counts redraw
 * requests, so ConflictModifier's edits can be checked line by line. Each merge test creates the
 * per-instance folder mDir, writes its input files there and runs under an empty mergetool.conf.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;
using MergetoolGui.Merge;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class TextMergeToolTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder name.
        /// </summary>
        readonly string mDir = Path.Combine(Path.GetTempPath(), "mergetool-" + Guid.NewGuid().ToString("N"));

        class ResultTextBox : IResultTextBoxModifier, IResultDrawingInfoChangeListener
        {
            internal readonly List<string> Lines;
            internal int Updates;

            /// <summary>
            /// The text must end with '\n'. Split then yields a trailing empty element, and
            /// removing it leaves one entry per line, for example "a\nc\n" becomes ["a", "c"].
            /// Without the final newline, the last real line would be dropped.
            /// </summary>
            internal ResultTextBox(string text)
            {
                Lines = new List<string>(text.Split('\n'));
                Lines.RemoveAt(Lines.Count - 1);
            }

            /// <summary>
            /// The inserted text follows the same trailing-newline rule, and its lines go in before
            /// index line.
            /// </summary>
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

            /// <summary>
            /// Only the number of redraw requests is kept, so a test can check that one edit
            /// triggers exactly one.
            /// </summary>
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
                // Against the base, line b changes on both sides and line d changes only in the
                // source. The -sn and -dn arguments give symbolic names for the two contributors.
                MergeToolInfo info = MergeToolInfoCreator.BuildMergeToolInfo(new string[] {
                    "-s=" + Write("src.txt", "a\nsrc b\nc\nsrc d\ne\n"),
                    "-d=" + Write("dst.txt", "a\ndst b\nc\nd\ne\n"),
                    "-b=" + Write("base.txt", "a\nb\nc\nd\ne\n"),
                    "-r=" + Path.Combine(mDir, "result.txt"),
                    "-sn=/cart.txt#cs:2", "-dn=/cart.txt#br:/main" }, true);
                // The contributor spec is the part of the symbolic name after '#'.
                Assert.Equal("cs:2", MergeSpecFormatter.GetContributorSpec(info.Left.SymbolicName));
                Assert.Equal("br:/main", MergeSpecFormatter.GetContributorSpec(info.Right.SymbolicName));

                MergeCalculator calculator = new MergeCalculator(info, ColorConfiguration.Value);
                calculator.CalculateMerge(null);
                MergeDrawingInfo drawingInfo = calculator.MergeDrawingInfo;
                // Two conflicts are found. Conflict 0, where both sides changed b, stays unsolved,
                // so its line is missing from the result. Conflict 1 is taken from the source
                // automatically.
                Assert.Equal(2, drawingInfo.Conflicts.Count);
                Assert.Equal(new[] { 0 }, drawingInfo.UnSolvedConflictsIndexes);
                Assert.Equal("a\nc\nsrc d\ne\n", calculator.ResultText);
                Assert.Equal(4, drawingInfo.InsideLineRegions.Src[1][0].EndColumn);
                Assert.Equal(4, drawingInfo.InsideLineRegions.Dst[1][0].EndColumn);

                // The navigation learns every conflict and which of them are unsolved, and its
                // first manual conflict is conflict 0.
                ConflictNavigation navigation = new ConflictNavigation();
                navigation.UpdateConflicts(drawingInfo.Conflicts, drawingInfo.UnSolvedConflictsIndexes);
                ConflictManagerInfo conflict = navigation.FirstManualConflict();
                Assert.Same(drawingInfo.Conflicts[0], conflict);
                Assert.True(navigation.IsCurrentConflictUnSolved());
                Assert.False(new ConflictState(conflict).SourceSelected);

                ResultTextBox resultTextBox = new ResultTextBox(calculator.ResultText);
                // ResultTextBox is passed twice, once to edit the result text and once to receive
                // redraws.
                ConflictModifier modifier = new ConflictModifier(
                    drawingInfo.Conflicts, drawingInfo.Mapping,
                    calculator.SrcFile, calculator.BaseFile, calculator.DstFile,
                    resultTextBox, resultTextBox, drawingInfo.MergeRegions.Result, drawingInfo.RemovedResultLines);
                modifier.SelectContributor(true, (ContributorManagerInfo)conflict.Contributors[0], conflict);

                Assert.Equal(new[] { "a", "src b", "c", "src d", "e" }, resultTextBox.Lines);
                Assert.Equal(1, resultTextBox.Updates);
                TextRegion chosenInResult = ((ContributorManagerInfo)conflict.Contributors[0]).DifferenceRegion;
                Assert.True(chosenInResult.Visible);
                Assert.Equal(1, chosenInResult.InitialLine);
                Assert.Equal(2, chosenInResult.EndLine);
                Assert.True(new ConflictState(conflict).SourceSelected);
                // Once the conflict is marked solved, no unsolved conflict remains. The
                // next-unsolved lookup then returns the current conflict, which now reports as
                // solved.
                Assert.True(navigation.SolveConflict());
                Assert.Equal(0, navigation.NumNotSolvedConflicts);
                Assert.Same(conflict, navigation.NextUnsolvedConflict());
                Assert.False(navigation.IsCurrentConflictUnSolved());

                // Joining the lines with '\n' and adding a final newline rebuilds the same text
                // format. SaveFileAs copies that file to the result path.
                string edited = Write("edited.txt", string.Join("\n", resultTextBox.Lines) + "\n");
                Assert.True(ContributorSaver.SaveFileAs(edited, info.ResultFile));
                Assert.Equal("a\nsrc b\nc\nsrc d\ne\n", File.ReadAllText(info.ResultFile));
            });
        }

        [Fact]
        public void NextUnsolvedConflictFromTheStartIsTheFirstManualConflict()
        {
            Directory.CreateDirectory(mDir);
            TextDiffToolTests.WithConfigFolder("mergetool.conf", "", () =>
            {
                MergeToolInfo info = MergeToolInfoCreator.BuildMergeToolInfo(new string[] {
                    "-s=" + Write("src.txt", "a\nsrc b\nc\nsrc d\ne\n"),
                    "-d=" + Write("dst.txt", "a\ndst b\nc\nd\ne\n"),
                    "-b=" + Write("base.txt", "a\nb\nc\nd\ne\n"),
                    "-r=" + Path.Combine(mDir, "result.txt") }, true);
                MergeCalculator calculator = new MergeCalculator(info, ColorConfiguration.Value);
                calculator.CalculateMerge(null);
                MergeDrawingInfo drawingInfo = calculator.MergeDrawingInfo;

                ConflictNavigation navigation = new ConflictNavigation();
                navigation.UpdateConflicts(drawingInfo.Conflicts, drawingInfo.UnSolvedConflictsIndexes);

                // On a fresh navigation with no current conflict yet, the first lookup lands on
                // conflict 0 and sets it as current.
                Assert.Same(drawingInfo.Conflicts[0], navigation.NextUnsolvedConflict());
                Assert.Equal(0, navigation.CurrentConflict);
            });
        }

        [Fact]
        public void TextTheSourceMovedIsFoundInTheResult()
        {
            Directory.CreateDirectory(mDir);
            TextDiffToolTests.WithConfigFolder("mergetool.conf", "", () =>
            {
                // The destination equals the base, while the source moves m1 to m3 from the top to
                // the end and inserts "new" between m2 and m3.
                MergeToolInfo info = MergeToolInfoCreator.BuildMergeToolInfo(new string[] {
                    "-s=" + Write("src.txt", "a\nb\nc\nd\nm1\nm2\nnew\nm3\n"),
                    "-d=" + Write("dst.txt", "m1\nm2\nm3\na\nb\nc\nd\n"),
                    "-b=" + Write("base.txt", "m1\nm2\nm3\na\nb\nc\nd\n"),
                    "-r=" + Path.Combine(mDir, "result.txt") }, true);
                MergeCalculator calculator = new MergeCalculator(info, ColorConfiguration.Value);
                calculator.CalculateMerge(null);
                MergeDrawingInfo drawingInfo = calculator.MergeDrawingInfo;

                XMergeManager manager = new XMergeManager(calculator.SrcFile, calculator.BaseFile, calculator.DstFile);
                manager.Conflict = drawingInfo.Conflicts[0];
                manager.XConflictType = XMergeManager.ClassifyXMergeConflict(manager.Conflict);
                DifferenceRange moved = manager.GetMovedFragment(0, calculator.FileConflicts,
                    drawingInfo.Conflicts, drawingInfo.Mapping.Result, ComparisonMethodTypes.IgnoreEol);

                Assert.Equal(XMergeConflictType.SourceMoved, manager.XConflictType);
                Assert.Equal(new[] { 5, 8 }, new[] { moved.StartLine, moved.EndLine });
                Assert.Equal("m1\nm2\nm3\n", manager.GetContributorText(ContributorTypes.Base, null));
            });
        }

        /// <summary>
        /// Records ShowMessage output as "title: message" and errors as the bare message. Every
        /// question is answered no or Negative.
        /// </summary>
        class Warnings : Codice.Client.Common.GuiMessage.IGuiMessage
        {
            internal readonly List<string> Shown = new List<string>();

            public void ShowMessage(string title, string message, Codice.Client.Common.GuiMessage.GuiMessageType messageType)
            {
                Shown.Add(title + ": " + message);
            }

            public void ShowError(string message)
            {
                Shown.Add(message);
            }

            public bool ShowQuestion(string title, string message, string positiveButtonText)
            {
                return false;
            }

            public bool ShowYesNoQuestion(string title, string message)
            {
                return false;
            }

            public Codice.Client.Common.GuiMessage.GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message)
            {
                return Codice.Client.Common.GuiMessage.GuiMessageResponseButton.Negative;
            }

            public Codice.Client.Common.GuiMessage.GuiMessageResponseButton ShowQuestionWithCheckBox(
                string title, string message, string positiveButtonText, string negativeButtonText,
                string neutralButtonText, Codice.Client.Common.GuiMessage.GuiMessageType messageType,
                Codice.Client.Common.MultiLinkLabelData checkBoxText, out bool checkBoxChecked)
            {
                checkBoxChecked = false;
                return Codice.Client.Common.GuiMessage.GuiMessageResponseButton.Negative;
            }
        }

        [Fact]
        public void BadMergeToolCommandLinesAreRefusedWithTheirMessage()
        {
            // The message handler is set process-wide, so the finally block resets it to null and
            // later code does not report into this instance.
            Warnings warnings = new Warnings();
            Codice.Client.Common.GuiMessage.Initialize(warnings);
            try
            {
                // This first call passes false and has no source, and it shows nothing. Validation
                // failures still return null.
                Assert.Null(MergeToolInfoCreator.BuildMergeToolInfo(new string[] { "-d=dst.txt" }, false));
                Assert.Empty(warnings.Shown);

                Assert.Null(MergeToolInfoCreator.BuildMergeToolInfo(new string[] { "-d=dst.txt" }, true));
                Assert.Null(MergeToolInfoCreator.BuildMergeToolInfo(
                    new string[] { "-s=src.txt", "-d=dst.txt", "-b=base.txt", "-a" }, true));
                Assert.Null(MergeToolInfoCreator.BuildMergeToolInfo(
                    new string[] { "-s=src.txt", "-d=dst.txt", "-b=base.txt", "-r=r.txt", "-m=sometimes" }, false));
                Assert.Null(MergeToolInfoCreator.BuildMergeToolInfo(
                    new string[] { "-s=src.txt", "-d=dst.txt", "-t=text/cobol" }, false));
                // The four messages come in order from the second to fifth calls. The
                // resolution-type and file-type messages show up even though those calls passed
                // false.
                Assert.Equal(new[] {
                    "Invalid arguments: The source file is missing or does not exist",
                    "Invalid arguments: The destination file must be given",
                    "Invalid arguments: The merge resolution type sometimes is not valid",
                    "Invalid arguments: The file type text/cobol is not valid" }, warnings.Shown);

                // A repeated argument is not reported as a message. It throws a plain Exception
                // with this text.
                Exception repeated = Assert.Throws<Exception>(() => MergeToolInfoCreator.BuildMergeToolInfo(
                    new string[] { "-s=a.txt", "-s=b.txt" }, false));
                Assert.Equal("The argument -s is given more than once", repeated.Message);

                // -a and --silent set Automatic and SilentMode, -m=onlysrc selects OnlySrc, and
                // the progress value "2/5" comes back unchanged.
                MergeToolInfo info = MergeToolInfoCreator.BuildMergeToolInfo(new string[] {
                    "-s=src.txt", "-d=dst.txt", "-b=base.txt", "-r=r.txt", "-a", "--silent", "-m=onlysrc", "--progress=2/5" }, true);
                Assert.True(info.Automatic && info.SilentMode);
                Assert.Equal(MergeResolutionType.OnlySrc, info.MergeResolutionType);
                Assert.Equal("2/5", info.Progress.GetTotalString());
            }
            finally
            {
                Codice.Client.Common.GuiMessage.Initialize(null);
            }
        }
    }
}
