/*
 * Runs one three-way merge of the same three files under the try, onlyone and forced resolution
 * types, and checks which conflicts are left for the user. Calculate writes the source,
 * destination and base files into a temporary folder, builds the merge options from tool-style
 * arguments and computes the merge. The config-folder block gives every run an empty
 * mergetool.conf.
 */
using System;
using System.IO;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;
using MergetoolGui;
using MergetoolGui.Merge;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class TextMergeResolutionTests
    {
        [Fact]
        public void ResolutionTypeAndSplitBlocksDecideTheConflictsLeftToTheUser()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mergeresolution-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            TextDiffToolTests.WithConfigFolder("mergetool.conf", "", () =>
            {
                // Against the base, b→S changes only in the source and d→D only in the
                // destination, while e f becomes X Y in one and X Z in the other. Under try, the
                // two one-sided changes resolve themselves, leaving conflict 2 unsolved.
                MergeCalculator tried = Calculate(dir, "-m=try");
                Assert.Equal(new[] { 2 }, tried.MergeDrawingInfo.UnSolvedConflictsIndexes);
                Assert.Equal(2, ConflictsSizeCalculator.GetConflictsTotalSize(tried.FileConflicts.Conflicts));

                // With onlyone, none of the three conflicts is resolved automatically.
                Assert.Equal(new[] { 0, 1, 2 }, Calculate(dir, "-m=onlyone").MergeDrawingInfo.UnSolvedConflictsIndexes);

                MergeCalculator forced = Calculate(dir, "-m=forced");
                // Splitting breaks conflict 2 into the shared X line and the differing Y/Z line,
                // giving four conflicts with only the last unsolved. The result holds S, D and X,
                // and leaves out the unsolved line.
                forced.CalculateSplitConflictBlocksChanged(true);
                Assert.Equal(4, forced.MergeDrawingInfo.Conflicts.Count);
                Assert.Equal(new[] { 3 }, forced.MergeDrawingInfo.UnSolvedConflictsIndexes);
                Assert.Equal("a\nS\nc\nD\nk\nX\ng\n", forced.ResultText);
            });
            Directory.Delete(dir, true);
        }

        static MergeCalculator Calculate(string dir, string resolution)
        {
            // Each file is passed as a flag of the form flag=path, and the resolution argument
            // comes last. The result path is only named here, not written.
            MergeToolInfo info = MergeToolInfoCreator.BuildMergeToolInfo(new string[] {
                "-s=" + Write(dir, "src.txt", "a\nS\nc\nd\nk\nX\nY\ng\n"),
                "-d=" + Write(dir, "dst.txt", "a\nb\nc\nD\nk\nX\nZ\ng\n"),
                "-b=" + Write(dir, "base.txt", "a\nb\nc\nd\nk\ne\nf\ng\n"),
                "-r=" + Path.Combine(dir, "result.txt"), resolution }, true);
            MergeCalculator result = new MergeCalculator(info, ColorConfiguration.Value);
            result.CalculateMerge(null);
            return result;
        }

        static string Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
