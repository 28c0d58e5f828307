/*
 * Builds two changesets on /main through the server API and diffs them. Each ClientDiff becomes a
 * DiffViewEntry, and the entries go to FindInFilesOperation through a recorder that answers
 * GetAllEntries. The test then reads the CodeReviewFindResults and FindStatus passed to
 * FindFinished. RepositoryTest supplies mRepSpec.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.BaseCommands.Differences;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Server;
using PlasticGui.WorkspaceWindow.FindInFiles;
using Xunit;

namespace PlasticGui.Tests
{
    public class FindInFilesTests : RepositoryTest
    {
        [Fact]
        public void TextIsFoundOnBothSidesOfAReviewDiff()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            // The root entry is given null content, which Checkin passes on as a null byte array.
            long first = Checkin(repository, new Dictionary<string, string> {
                { "/", null }, { "/Cart.cs", "int\tcount = 1;\n" } });
            // The second changeset edits Cart.cs and adds notes.txt, which holds no match.
            long second = Checkin(repository, new Dictionary<string, string> {
                { "/Cart.cs", "int\tCount = 2;\nreturn count;\n" }, { "/notes.txt", "no match\n" } });

            List<DiffViewEntry> entries = new List<DiffViewEntry>();
            foreach (ClientDiff diff in Plastic.API.GetChangesetsDifferences(
                Plastic.API.GetRepositoryInfo(mRepSpec), first, second))
                entries.Add(BuildEntry(diff.Diff));

            CallRecorder getEntries;
            GetFiles.IGetDiffViewEntries diffViewEntries = CallRecorder.Create<GetFiles.IGetDiffViewEntries>(out getEntries);
            getEntries.Answers["GetAllEntries"] = entries;
            CallRecorder results;
            FindInFilesOperation operation = new FindInFilesOperation();
            // The search is case-insensitive here: "Count" on the right side matches "count".
            operation.StartOperation(diffViewEntries, new FindInFilesOptions { SearchTerm = "count" },
                new DiffViewManager(), CallRecorder.Create<FindInFilesOperation.IFindInFilesResults>(out results));

            object[] finished = Assert.Single(results.CallsTo("FindFinished"));
            CodeReviewFindResults found = (CodeReviewFindResults)finished[0];
            FindInFileResult source = Assert.Single(found.SourceFindResults);
            // Columns count characters, with the tab as one: i, n, t, tab, so "count" starts at
            // column 5.
            Assert.Equal(new[] { "1", "5", "int\tcount = 1;\n" }, new[] { source.DisplayLineNumber, source.DisplayColumnNumber, source.Line });
            Assert.Equal(new[] { "1:5", "2:8" }, found.DestinationFindResults.ConvertAll(
                result => result.DisplayLineNumber + ":" + result.DisplayColumnNumber));
            FindInFilesOperation.FindStatus status = (FindInFilesOperation.FindStatus)finished[1];
            // Two files searched (Cart.cs and notes.txt), three matching lines (one left, two
            // right), one file with matches.
            Assert.Equal(new[] { 2, 3, 1 }, new[] { status.TotalFiles, status.MatchingLineCount, status.MatchingFileCount });
        }

        /// <summary>
        /// Added differences become Added entries and the rest become Changed; the base revision
        /// fills Left and the new revision fills Right.
        /// </summary>
        DiffViewEntry BuildEntry(Difference difference)
        {
            DiffViewEntry result = new DiffViewEntry();
            result.Difference = difference;
            result.Path = difference.Path;
            result.Type = difference.Status == Difference.DiffNodeStatus.Added ?
                EnumCodeReviewEntryType.Added : EnumCodeReviewEntryType.Changed;
            result.Left = BuildData(difference.Base);
            result.Right = BuildData(difference.RevInfo);
            return result;
        }

        CodeReviewData BuildData(RevisionInfo revision)
        {
            // An added file has no base revision, so its Left stays null.
            if (revision == null)
                return null;

            CodeReviewData result = new CodeReviewData();
            result.Revision = revision;
            result.RepositorySpec = mRepSpec;
            result.DataType = revision.Type;
            return result;
        }

        /// <summary>
        /// Checks in contents on /main on top of its current head and returns the new changeset id;
        /// a null value gives a null byte array.
        /// </summary>
        static long Checkin(RepositoryData repository, Dictionary<string, string> contents)
        {
            BranchInfo main = repository.GetBranch("/main");
            Dictionary<string, byte[]> newContents = new Dictionary<string, byte[]>();
            foreach (KeyValuePair<string, string> content in contents)
                newContents[content.Key] = content.Value == null ? null : Encoding.UTF8.GetBytes(content.Value);
            // The head tree's revisions are passed so unchanged paths carry over into the new
            // changeset.
            Dictionary<string, RevisionInfo> tree = repository.GetTree(main.Changeset).GetRevisionsByPath();
            return repository.Checkin(main, "test data", Environment.UserName, tree, newContents).ChangesetId;
        }
    }
}
