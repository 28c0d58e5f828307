using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Codice.CM.Common;
using Codice.Client.Common;
using Xunit;

namespace PlasticGui.Tests
{
    public class PlasticLinksTests
    {
        [Fact]
        public void CommandLineAndPlasticLinksAreReadAsTheGuiStartsWithThem()
        {
            // An API is installed only when none is set, so an instance set by another test is
            // left in place.
            if (Plastic.API == null)
                Plastic.API = new PlasticAPI();

            PlasticArguments arguments = new PlasticArguments(new[]
            {
                "--view=BranchesView",
                "--diffbranch=br:/main@game@build.example:9095",
                "plastic://build.example:9095/repos/game?ui=gluon",
                "plastic://wk=%2Fwork%2Fgame"
            });

            // The "wk" link value is percent-decoded: each %2F becomes "/", giving "/work/game".
            Assert.Equal("/work/game", arguments.WorkspacePath);
            Assert.Equal(ViewType.BranchesView, arguments.ViewToShow);
            // --diffbranch asks for a diff, the repos link asks to open a repository and its
            // ui=gluon query asks for Gluon; nothing asks for a code review.
            Assert.True(arguments.HasToLaunchDiff());
            Assert.True(arguments.HasToOpenRepository());
            Assert.True(arguments.HasToLaunchGluon());
            Assert.False(arguments.HasToLaunchCodeReview());

            RepositorySpec repSpec = CreateRepSpecFromUri.GetRepSpecFromUri(
                new Uri("plastic://build.example:9095/repos/game/art/branches/main/path/a.png"));
            // Everything between "/repos/" and "/branches/" is the repository name, so the name
            // "game/art" keeps its slash, while the branch and file path after it are left out.
            Assert.Equal("game/art", repSpec.Name);
            Assert.Equal("build.example:9095", repSpec.Server);
            // The host "acme.cloud" is expected to become the server "acme@cloud".
            Assert.Equal("acme@cloud", CreateRepSpecFromUri.GetRepSpecFromUri(
                new Uri("plastic://acme.cloud/repos/game")).Server);

            LinkText text = LinkParser.ParseString("Read [[open-guide|the guide]] first");
            Assert.Equal("Read the guide first", text.PlainText);
            Assert.Equal("open-guide", text.LinkAction);
            // Position and length index into the plain text: "Read " is 5 characters, so the link
            // covers characters 5 to 13, "the guide".
            Assert.Equal("the guide", text.PlainText.Substring(text.LinkPosition, text.LinkLength));
        }

        [Fact]
        public void ArgumentValueKeepsItsOwnEqualsSigns()
        {
            PlasticArguments arguments = new PlasticArguments(new[] { "--wk=/work/a=b" });

            // Only the first "=" splits the option from its value; later ones stay in the path.
            Assert.Equal("/work/a=b", arguments.WorkspacePath);
        }

        [Fact]
        public void LinksThatAreNotRepositoriesOrViewsAreNotTaken()
        {
            // A link that goes on to a branch path is not taken as a repository link, and an https
            // URL is not a Plastic link at all.
            Assert.False(IsRepositoryPlasticLink.Check("plastic://server/repos/game/branches/main"));
            Assert.False(IsPlasticLink.Check("https://server/repos/game"));

            PlasticArguments arguments = new PlasticArguments(new[] { "--view=nothing", "--username=ann" });
            // An unknown view name sets no view, and --username alone names no workspace.
            Assert.False(arguments.ShowView);
            Assert.False(arguments.HasWorkspace);
        }

        [Fact]
        public void RepositoryLinkNamesServerAndEncodedRepositoryAndIsTakenAsOne()
        {
            RepositorySpec repSpec = RepositorySpec.BuildFromNameAndResolvedServer("game art", "build.example:9095");
            string link = PlasticGui.WorkspaceWindow.Home.Repositories.GetRepositoryPlasticLink.FromRepositorySpec(repSpec, true);

            // The space in "game art" is written as "+", and passing true adds the "?ui=gluon"
            // query.
            Assert.Equal("plastic://build.example:9095/repos/game+art?ui=gluon", link);
            // The link built here must be accepted again by the repository-link check.
            Assert.True(IsRepositoryPlasticLink.Check(link));
        }

        [Fact]
        public void ProjectIconColorIsPickedByTheLastCharacterOfTheProject()
        {
            // Assert.Same compares references: null and "p0" share one color object. "a1" and "b1"
            // differ only in their first character and share a color; "a1" and "a2" differ in
            // their last character and get different ones.
            Assert.Same(
                PlasticGui.WorkspaceWindow.Home.ProjectIconColor.FromProjectId(null),
                PlasticGui.WorkspaceWindow.Home.ProjectIconColor.FromProjectId("p0"));
            Assert.Same(
                PlasticGui.WorkspaceWindow.Home.ProjectIconColor.FromProjectId("a1"),
                PlasticGui.WorkspaceWindow.Home.ProjectIconColor.FromProjectId("b1"));
            Assert.NotSame(
                PlasticGui.WorkspaceWindow.Home.ProjectIconColor.FromProjectId("a1"),
                PlasticGui.WorkspaceWindow.Home.ProjectIconColor.FromProjectId("a2"));
        }

        [Fact]
        public void DiffParametersAreResolvedFromObjectSpecs()
        {
            // The whole test runs inside the temporary config folder set up by WithConfigFolder.
            GuiHelpTests.WithConfigFolder(folder =>
            {
                PlasticAPI api = new PlasticAPI();
                api.CreateRepository("diff:8087", "game");
                RepositorySpecResolverProvider repositories = RepositorySpecResolverProvider.Get();
                SpecResolver objects = new SpecResolver();

                LaunchDiffParameters.BranchDiff branchDiff = LaunchDiffParameters.Build.ForBranchSpec(
                    "br:/main@game@diff:8087", repositories, objects);
                Assert.Equal("/main", branchDiff.BranchInfo.Name);
                Assert.Equal("game", branchDiff.RepInfo.Name);

                LaunchDiffParameters.ChangesetDiff changesetDiff = LaunchDiffParameters.Build.ForChangesetSpec(
                    "cs:0@game@diff:8087", repositories, objects);
                Assert.Equal(0, changesetDiff.ChangesetInfo.ChangesetId);

                CmException missing = Assert.Throws<CmException>(() => LaunchDiffParameters.Build.ForBranchSpec(
                    "br:/task@game@diff:8087", repositories, objects));
                // A branch missing from the repository gives a CmException keyed DOES_NOT_EXIST.
                Assert.Equal("DOES_NOT_EXIST", missing.KeyMessage);
                // A branch spec passed where a changeset spec is expected gives INCORRECT_SPEC.
                Assert.Equal("INCORRECT_SPEC", Assert.Throws<CmException>(() => LaunchDiffParameters.Build.ForChangesetSpec(
                    "br:/main@game@diff:8087", repositories, objects)).KeyMessage);
            });
        }

        [Fact]
        public void PlasticXIsStartedNextToTheProgramWithTheWorkspace()
        {
            // The check relies on a POSIX shell script and Unix file modes, and
            // File.SetUnixFileMode is not supported on Windows, so the test ends early there.
            if (OperatingSystem.IsWindows())
                return;

            string program = GetProcessName.ForPlasticX();
            string argsFile = program + ".args";
            // The script writes all the arguments it gets into a file named after its own path
            // plus ".args".
            File.WriteAllText(program, "#!/bin/sh\necho \"$@\" > \"$0.args\"\n");
            // Owner read, write and execute, so the launcher can run the script.
            File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            try
            {
                LaunchPlasticX.InWorkspace(new WorkspaceInfo("game", "/work/game"));

                Stopwatch watch = Stopwatch.StartNew();
                // The launched process runs on its own, so the test polls every 50 ms, for up to
                // 10 seconds, until the args file appears.
                while (!File.Exists(argsFile) && watch.ElapsedMilliseconds < 10000)
                    Thread.Sleep(50);

                // The file can exist before echo has finished writing it, so the test waits a
                // little longer before reading.
                Thread.Sleep(100);
                // The program is expected to receive a single argument, --wk= followed by the
                // workspace path.
                Assert.Equal("--wk=/work/game", File.ReadAllText(argsFile).Trim());
            }
            finally
            {
                // Runs even when an assertion fails, so no script or args file is left beside the
                // program path.
                File.Delete(program);
                File.Delete(argsFile);
            }
        }
    }
}
