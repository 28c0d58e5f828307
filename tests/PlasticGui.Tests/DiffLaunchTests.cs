/*
 * Checks that diff actions launch the external diff tool saved in client configuration, with its
 * source and destination placeholders filled in. A diff first fails while no tool is configured.
 * The test then saves an sh command that concatenates both files into an output file, and compares
 * that output for a changeset diff, a revision diff and a change in the workspace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.PreferencesWindow;
using PlasticGui.WorkspaceWindow.Diff;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    public class DiffLaunchTests : RepositoryTest
    {
        [Fact]
        public void TextDiffsRunTheDiffToolOfClientConfWithItsFilesFilledIn()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long first = Checkin(repository, "/", null, "/a.txt", "one");
            // The second changeset changes /a.txt to "two" and adds /b.txt with "new".
            long second = Checkin(repository, "/a.txt", "two", "/b.txt", "new");
            ClientDiff added = Plastic.API.GetChangesetsDifferences(Plastic.API.GetRepositoryInfo(mRepSpec), first,
                second).Find(diff => diff.Diff.Path == "/b.txt");

            // Without a configured tool the diff throws an InvalidOperationException that carries
            // the no-diff-tool message.
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() =>
                DiffOperation.DiffClientDiff(mWkInfo, added.Mount.Mount, added.Diff, null, null));
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.NoDiffToolDefined), error.Message);

            string output = Path.Combine(mTempFolder, "diff.txt");
            ToolsDataConfigurator tools = new ToolsDataConfigurator(ToolsViewType.DiffToolsView);
            tools.AddNewTool();
            // cat writes the source and then the destination; writing to a .tmp file and moving it
            // makes the output file appear only when complete, which is what ReadAndDelete waits
            // for.
            tools[0].Tools = new[] { ToolCommandParser.GetToolCommand("sh", string.Format(
                "-c \"cat @sourcefile @destinationfile > {0}.tmp && mv {0}.tmp {0}\"", output)) };
            ClientConfig.Get().Save(tools.GetData());

            DiffOperation.DiffClientDiff(mWkInfo, added.Mount.Mount, added.Diff, null, null);
            // The added file has no earlier content, so the output holds only its new text.
            Assert.Equal("new", ReadAndDelete(output));

            DiffOperation.DiffRevisions(mWkInfo, mRepSpec,
                repository.GetTree(first).GetRevision("/a.txt"), repository.GetTree(second).GetRevision("/a.txt"),
                "/a.txt", "/a.txt", false, null, null);
            // The source revision "one" followed by the destination "two".
            Assert.Equal("onetwo", ReadAndDelete(output));

            WorkspaceContent.SetLoadedChangeset(mWkInfo, second);
            File.WriteAllText(Path.Combine(mWkInfo.ClientPath, "a.txt"), "three");
            // Of the workspace status, the diff takes the change whose type is Changed, that is
            // a.txt edited on disk.
            DiffOperation.DiffWorkspaceContent(mWkInfo, GetStatus.ForWorkspace(mWkInfo, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes.Find(change =>
                    change.ChangeTypes == ChangeTypes.Changed), null, null);
            // The loaded revision "two" followed by the disk content "three".
            Assert.Equal("twothree", ReadAndDelete(output));
        }

        static string ReadAndDelete(string file)
        {
            // Waits at most 200 × 50 ms = 10 s for the tool's output to appear.
            for (int i = 0; i < 200 && !File.Exists(file); i++)
                Thread.Sleep(50);

            string result = File.ReadAllText(file);
            // The file is deleted so the next wait cannot pick up this diff's output.
            File.Delete(file);
            return result;
        }

        static long Checkin(RepositoryData repository, params string[] pathsAndContents)
        {
            BranchInfo main = repository.GetBranch("/main");
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            // Arguments come in path and content pairs; a null content is stored as null bytes,
            // and the tree of main is passed on unchanged.
            for (int i = 0; i < pathsAndContents.Length; i += 2)
                contents[pathsAndContents[i]] = pathsAndContents[i + 1] == null ?
                    null : Encoding.UTF8.GetBytes(pathsAndContents[i + 1]);
            return repository.Checkin(main, "test data", Environment.UserName,
                repository.GetTree(main.Changeset).GetRevisionsByPath(), contents).ChangesetId;
        }
    }
}
