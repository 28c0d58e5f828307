using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.BaseCommands.Differences;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.Diff;
using PlasticGui.Diff.Semantic;
using PlasticGui.WorkspaceWindow.Diff;
using Xunit;

namespace PlasticGui.Tests
{
    public class DiffWindowTests : RepositoryTest
    {
        [Fact]
        public void ChangesetDifferencesAreSortedIntoCategories()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            // A null content, used here for the root "/", is passed through as null bytes rather
            // than encoded.
            long first = Checkin(repository, new Dictionary<string, string> {
                { "/", null }, { "/a.txt", "a" }, { "/b.txt", "b" } });
            // Starting from the first tree, this changes a.txt, adds c.txt and d.txt, and removes
            // b.txt.
            long second = Checkin(repository, new Dictionary<string, string> {
                { "/a.txt", "changed" }, { "/c.txt", "c" }, { "/d.txt", "d" } }, "/b.txt");
            List<ClientDiff> diffs = Plastic.API.GetChangesetsDifferences(
                Plastic.API.GetRepositoryInfo(mRepSpec), first, second);

            CalculateDiffViewDifferencesSet calculator = new CalculateDiffViewDifferencesSet(mWkInfo, new BranchResolver());
            List<DiffViewDifferencesSet> updates = new List<DiffViewDifferencesSet>();
            // Both calls get the same diffs, and the second must hand back the very same set
            // instance as the first.
            calculator.ForClientDiffs(diffs, null, false, false, (clientDiffs, set, fromToggle) => updates.Add(set));
            calculator.ForClientDiffs(diffs, null, false, false, (clientDiffs, set, fromToggle) => updates.Add(set));

            DiffViewDifferencesSet result = updates[0];
            Assert.Same(result, updates[1]);
            // The four counted entries are one changed, two added and one deleted file.
            Assert.Equal("/a.txt", Assert.Single(result.Changed).Path);
            Assert.Equal(new[] { "/c.txt", "/d.txt" }, result.Added.ConvertAll(entry => entry.Path));
            DiffViewEntry deleted = Assert.Single(result.Deleted);
            Assert.Equal("/b.txt", deleted.Path);
            // A deleted file has no revision on its right side.
            Assert.Null(deleted.Right.Revision);
            Assert.Equal(4, result.Count);

            // A changed file gets a text diff, while an added file gets a plain text content view.
            Assert.Equal(DiffViewerType.TextDiff, GetDiffViewerType.From(result.Changed[0], null));
            Assert.Equal(DiffViewerType.TextContent, GetDiffViewerType.From(result.Added[0], null));
            DiffTree tree = new DiffTree();
            tree.BuildCategories(result, new BranchResolver());
            // One category node for each kind of change present: changed, added and deleted.
            Assert.Equal(3, tree.GetNodes().Count);
            // With false as the second argument, the added category lists /d.txt before /c.txt, so
            // paths end up in descending order.
            tree.Sort(PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn), false);
            ChangeCategory addedFiles = (ChangeCategory)tree.GetNodes().Find(
                category => ((ChangeCategory)category).Type == ChangeCategoryType.Added);
            Assert.Equal("/d.txt", ((ClientDiffInfo)addedFiles.GetChild(0)).DiffWithMount.Difference.Path);
            // Filtering on "c.txt" over the Path column leaves only the added category; with one
            // child, its header uses the singular format.
            tree.Filter(new Filter("c.txt"), new List<string> { "Path" });
            ChangeCategory added = (ChangeCategory)Assert.Single(tree.GetNodes());
            Assert.Equal(string.Format(PlasticLocalization.GetString(
                PlasticLocalization.Name.DiffCategoryHeaderSingular), added.CategoryName), added.GetHeaderText());
        }

        [Fact]
        public void TwoChangesetsAndTwoLabelsDiffLinksLaunchTheirDiffs()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long first = Checkin(repository, new Dictionary<string, string> { { "/", null } });
            long second = Checkin(repository, new Dictionary<string, string> { { "/a.txt", "a" } });
            CallRecorder launcher;
            // The recorder logs each call's arguments by method name; CallsTo returns one argument
            // array per call.
            LaunchDiffWindow.ILauncher diffLauncher = CallRecorder.Create<LaunchDiffWindow.ILauncher>(out launcher);

            // The link encodes the range as first..second, and the parsed parameters must keep
            // that order as source and destination.
            LaunchDiffWindow.FromArgs(
                new PlasticArguments(string.Format("plastic://{0}/repos/{1}/changesets/{2}..{3}/diff",
                    mRepSpec.Server, mRepSpec.Name, first, second)), diffLauncher);

            LaunchDiffParameters.TwoChangesetsDiff diff = (LaunchDiffParameters.TwoChangesetsDiff)
                Assert.Single(launcher.CallsTo("LaunchTwoChangesetDiff"))[0];
            Assert.Equal(new[] { first, second },
                new[] { diff.SourceChangesetInfo.ChangesetId, diff.DestinationChangesetInfo.ChangesetId });
            Assert.Equal(mRepSpec.Name, diff.RepInfo.Name);

            // Labels v1 and v2 point at the two changesets, so the label link must resolve to the
            // same pair of ids.
            repository.CreateLabel("v1", first, "", Environment.UserName);
            repository.CreateLabel("v2", second, "", Environment.UserName);
            LaunchDiffWindow.FromArgs(
                new PlasticArguments(string.Format("plastic://{0}/repos/{1}/labels/v1..v2/diff",
                    mRepSpec.Server, mRepSpec.Name)), diffLauncher);

            LaunchDiffParameters.TwoLabelsDiff labels = (LaunchDiffParameters.TwoLabelsDiff)
                Assert.Single(launcher.CallsTo("LaunchTwoLabelsDiff"))[0];
            Assert.Equal(new[] { first, second },
                new[] { labels.SourceLabelInfo.Changeset, labels.DestinationLabelInfo.Changeset });
        }

        [Fact]
        public void TwoLabelsDiffLinkKeepsTheDashesInTheLabelNames()
        {
            // Label names with dashes must survive splitting the range on "..", and each becomes
            // an lb: spec bound to the test repository.
            string[] specs = GetDiffPlasticLinkSpec.GetTwoSpecs(GetDiffPlasticLinkSpec.LinkType.Label,
                string.Format("plastic://{0}/repos/{1}/labels/release-1..release-2/diff", mRepSpec.Server, mRepSpec.Name));

            Assert.Equal(new[] { "lb:release-1@rep:" + mRepSpec, "lb:release-2@rep:" + mRepSpec }, specs);
        }

        [Fact]
        public void LabelsDiffWindowGoesFromTheOlderLabelsChangeset()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long first = Checkin(repository, new Dictionary<string, string> { { "/", null } });
            MarkerInfo older = repository.CreateLabel("v1", first, "", Environment.UserName);
            long second = Checkin(repository, new Dictionary<string, string> { { "/a.txt", "a" } });
            MarkerInfo newer = repository.CreateLabel("v2", second, "second release", Environment.UserName);

            // The labels are passed newer first; the builder still takes the older label's
            // changeset as source and the newer as destination.
            DiffWindowParameters parameters = DiffWindowParametersBuilder.Build(
                mWkInfo, mRepSpec, null, null, null, null, null, newer, older);

            Assert.Equal(first, ((ChangesetInfo)parameters.Source).ChangesetId);
            Assert.Equal(second, ((ChangesetInfo)parameters.Destination).ChangesetId);
            // The title uses both label specs in source-to-destination order, and the comment is
            // the newer label's comment.
            Assert.Equal(string.Format(PlasticLocalization.GetString(
                PlasticLocalization.Name.ChangesetsDiffWindowTitle), "lb:v1", "lb:v2"), parameters.Title);
            Assert.Equal("second release", parameters.Comment);
        }

        [Fact]
        public void ImageRevisionsDiffGoesToTheImageDiffWindow()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long first = Checkin(repository, new Dictionary<string, string> { { "/", null }, { "/logo.png", "v1" } });
            long second = Checkin(repository, new Dictionary<string, string> { { "/logo.png", "v2" } });
            CallRecorder imageLauncher;
            DiffOperation.IImageDiffLauncher launcher =
                CallRecorder.Create<DiffOperation.IImageDiffLauncher>(out imageLauncher);
            // Making IsImageExtension answer true sends the .png diff to the image launcher.
            imageLauncher.Answers["IsImageExtension"] = true;

            // Both revisions are read out into files whose contents reach the launcher; the right
            // side's symbolic name ends with the localized incoming name.
            DiffOperation.DiffRevisions(mWkInfo, mRepSpec,
                repository.GetTree(first).GetRevisionsByPath()["/logo.png"],
                repository.GetTree(second).GetRevisionsByPath()["/logo.png"],
                "/logo.png", "/logo.png", true, null, launcher);

            DiffInfo diffInfo = (DiffInfo)Assert.Single(imageLauncher.CallsTo("LaunchDifferences"))[0];
            Assert.Equal("v1", File.ReadAllText(diffInfo.Left.file));
            Assert.Equal("v2", File.ReadAllText(diffInfo.Right.file));
            Assert.EndsWith(PlasticLocalization.GetString(PlasticLocalization.Name.IncomingSymbolicName),
                diffInfo.Right.symbolicName);
        }

        [Fact]
        public void ImageTheWindowCannotShowIsAnError()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long first = Checkin(repository, new Dictionary<string, string> { { "/", null }, { "/logo.tif", "v1" } });
            RevisionInfo revision = repository.GetTree(first).GetRevisionsByPath()["/logo.tif"];
            CallRecorder imageLauncher;
            DiffOperation.IImageDiffLauncher launcher =
                CallRecorder.Create<DiffOperation.IImageDiffLauncher>(out imageLauncher);

            // No IsImageExtension answer is set for the .tif. The call throws an
            // InvalidOperationException carrying the NoDiffToolDefined text, and no launch is
            // recorded.
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() =>
                DiffOperation.DiffRevisions(mWkInfo, mRepSpec, revision, revision,
                    "/logo.tif", "/logo.tif", false, null, launcher));

            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.NoDiffToolDefined), error.Message);
            Assert.Empty(imageLauncher.CallsTo("LaunchDifferences"));
        }

        [Fact]
        public void DiffWithPreviousOfAChangedWorkspaceFileComparesItWithItsLoadedRevision()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long loaded = Checkin(repository, new Dictionary<string, string> { { "/", null }, { "/logo.png", "v1" } });
            // Marking the changeset as loaded and then writing v2 to the local file makes the
            // workspace file differ from its loaded revision.
            WorkspaceContent.SetLoadedChangeset(mWkInfo, loaded);
            string localPath = Path.Combine(mWkInfo.ClientPath, "logo.png");
            File.WriteAllText(localPath, "v2");
            RevisionInfo revision = repository.GetTree(loaded).GetRevisionsByPath()["/logo.png"];
            CallRecorder imageLauncher;
            DiffOperation.IImageDiffLauncher launcher =
                CallRecorder.Create<DiffOperation.IImageDiffLauncher>(out imageLauncher);
            imageLauncher.Answers["IsImageExtension"] = true;

            // The left side is the loaded revision's content, v1; the right side is the local path
            // itself.
            DiffOperation.DiffWithPrevious(mWkInfo, mRepSpec, "/logo.png", localPath, revision.Id,
                revision.ItemId, loaded, new RecordingProgressControls(), null, launcher);

            DiffInfo diffInfo = (DiffInfo)Assert.Single(imageLauncher.CallsTo("LaunchDifferences"))[0];
            Assert.Equal("v1", File.ReadAllText(diffInfo.Left.file));
            Assert.Equal(localPath, diffInfo.Right.file);
        }

        [Fact]
        public void GluonDiffWithPreviousOfADeletedFileTakesItsChangesetRevision()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            Checkin(repository, new Dictionary<string, string> { { "/", null }, { "/a.txt", "one" } });
            long second = Checkin(repository, new Dictionary<string, string> { { "/a.txt", "two" } });
            // Only RevInfo is set on the node, and the builder finds the left side from it: the
            // revision at the second changeset is "two" and its predecessor "one".
            ConfigurationTreeNode node = new ConfigurationTreeNode();
            node.RevInfo = repository.GetTree(second).GetRevisionsByPath()["/a.txt"];

            DiffInfo diffInfo = GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.DiffInfoBuilder
                .GetSelectedDiffInfoForDiffWithPrevious(mWkInfo, node, Path.Combine(mWkInfo.ClientPath, "a.txt"));

            Assert.Equal("one", File.ReadAllText(diffInfo.Left.file));
            Assert.Equal("two", File.ReadAllText(diffInfo.Right.file));
        }

        [Fact]
        public void MethodMovedBetweenFilesOfAChangesetMakesARefactorGroup()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            // Count keeps an identical body while moving from A.cs to B.cs, and the calculator
            // must pair the two sides into one refactor group.
            long first = Checkin(repository, new Dictionary<string, string> { { "/", null },
                { "/A.cs", "class A\n{\n    int Count(int x)\n    {\n        x = x * 2;\n        return x + 1;\n    }\n\n    void Run() { }\n}\n" },
                { "/B.cs", "class B\n{\n    void Stop() { }\n}\n" } });
            long second = Checkin(repository, new Dictionary<string, string> {
                { "/A.cs", "class A\n{\n    void Run() { }\n}\n" },
                { "/B.cs", "class B\n{\n    void Stop() { }\n\n    int Count(int x)\n    {\n        x = x * 2;\n        return x + 1;\n    }\n}\n" } });
            List<ClientDiff> diffs = Plastic.API.GetChangesetsDifferences(
                Plastic.API.GetRepositoryInfo(mRepSpec), first, second);
            DiffViewDifferencesSet set = null;
            // The callback keeps the calculated set for the semantic calculator below.
            new CalculateDiffViewDifferencesSet(mWkInfo, new BranchResolver()).ForClientDiffs(
                diffs, null, false, false, (clientDiffs, result, fromToggle) => set = result);
            ProgressStatus progress = new ProgressStatus();
            // The IBigFileChecker recorder is discarded because nothing is asserted on it.
            SemanticDifferencesCalculator calculator = new SemanticDifferencesCalculator(set,
                new DiffViewDataProvider(), CallRecorder.Create<IBigFileChecker>(out _), null, Encoding.UTF8, progress);

            calculator.CalculateRefactorGroups();

            Assert.Single(calculator.RefactorGroups);
            // The changed file at index 0 belongs to the refactor group, so it has multi-file
            // diffs.
            Assert.NotNull(calculator.GetRefactorGroupMultiFileDiffs(set.Changed[0]));
            // The progress status ends with the calculated message once refactor groups are done.
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.SemanticDifferencesCalculated),
                progress.StatusMessage);
        }

        [Fact]
        public void DiffViewerDataOfAChangedFileAndOfTwoHistoryRevisionsHoldsBothContents()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long first = Checkin(repository, new Dictionary<string, string> { { "/", null }, { "/a.txt", "old\n" } });
            long second = Checkin(repository, new Dictionary<string, string> { { "/a.txt", "new\n" } });
            // Picks the a.txt entry out of the changeset differences, which may hold other paths.
            ClientDiff diff = Plastic.API.GetChangesetsDifferences(Plastic.API.GetRepositoryInfo(mRepSpec), first, second)
                .Find(clientDiff => clientDiff.Diff.Path == "/a.txt");
            IDiffViewerDataProvider provider = Plastic.API.GetDiffViewerDataProvider(
                mWkInfo, new DiffViewManager(), new BranchResolver(), null);
            List<RepObjectInfo> history = Plastic.API.GetHistory(mRepSpec, diff.Diff.RevInfo.ItemId);

            // The same change is read two ways: through the mount and changeset diff, and through
            // two history entries of the item.
            DiffViewerData changed = provider.GetDiffViewerInfo(diff.Mount.Mount, diff.Diff);
            DiffViewerData revisions = provider.GetDiffViewerInfo((HistoryRevision)history[0],
                (HistoryRevision)history[1], mRepSpec, "/a.txt", diff.Diff.RevInfo.ItemId);

            // history[0] gives the old content and history[1] the new, matching the changeset
            // diff's left and right.
            Assert.Equal(new[] { "old\n", "new\n", "old\n", "new\n" }, new[] {
                File.ReadAllText(changed.Left.File), File.ReadAllText(changed.Right.File),
                File.ReadAllText(revisions.Left.File), File.ReadAllText(revisions.Right.File) });
            // The right side's symbolic name is the path with the destination changeset spec
            // appended.
            Assert.Equal("/a.txt#cs:" + second, changed.Right.SymbolicName);
            // Asking twice for the cached entry of the same diff must return one instance.
            Assert.Same(provider.GetCachedDiffViewEntry(diff.Mount.Mount, diff.Diff),
                provider.GetCachedDiffViewEntry(diff.Mount.Mount, diff.Diff));
        }

        [Fact]
        public void ChangedTextFileIsShownAsATextDiff()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long first = Checkin(repository, new Dictionary<string, string> { { "/", null }, { "/a.txt", "old\n" } });
            long second = Checkin(repository, new Dictionary<string, string> { { "/a.txt", "new\n" } });
            ClientDiff diff = Plastic.API.GetChangesetsDifferences(Plastic.API.GetRepositoryInfo(mRepSpec), first, second)
                .Find(clientDiff => clientDiff.Diff.Path == "/a.txt");
            IDiffViewerDataProvider provider = Plastic.API.GetDiffViewerDataProvider(
                mWkInfo, new DiffViewManager(), new BranchResolver(), null);

            DiffViewerData changed = provider.GetDiffViewerInfo(diff.Mount.Mount, diff.Diff);

            // A small text change is neither flagged binary nor given a message.
            Assert.False(changed.IsBinaryDiff);
            Assert.Null(changed.Message);
        }

        [Fact]
        public void BranchDiffsToIntegrateGoFromTheLastParentChangesetMergedIntoTheBranch()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            long baseCset = Checkin(repository, new Dictionary<string, string> { { "/", null }, { "/a.txt", "a" } });
            repository.CreateBranch("/main/task", baseCset, "", Environment.UserName);
            CheckinOn(repository, "/main/task", "/b.txt");
            // With no merge from /main into the task branch yet, CalculateData returns null.
            Assert.Null(BranchDiffsToIntegrate.CalculateData(mRepSpec, repository.GetBranch("/main/task")));

            long mainHead = Checkin(repository, new Dictionary<string, string> { { "/c.txt", "c" } });
            // The merge check-in starts from the task head's tree, takes c.txt's revision from
            // mainHead, and adds no new contents.
            Dictionary<string, RevisionInfo> merged = repository.GetTree(
                repository.GetBranch("/main/task").Changeset).GetRevisionsByPath();
            merged["/c.txt"] = repository.GetTree(mainHead).GetRevisionsByPath()["/c.txt"];
            // AddMergeLink records mainHead as the source of the merge changeset, so mainHead is
            // the last parent changeset merged into the branch.
            repository.AddMergeLink(repository.Checkin(repository.GetBranch("/main/task"), "merge",
                Environment.UserName, merged, new Dictionary<string, byte[]>()).ChangesetId, mainHead);
            CheckinOn(repository, "/main/task", "/d.txt");
            List<ClientDiff> diffs = null;

            BranchDiffsToIntegrate.CalculateDifferences(
                BranchDiffsToIntegrate.CalculateData(mRepSpec, repository.GetBranch("/main/task")),
                new RecordingProgressControls(), "diff", result => diffs = result, null);

            // Diffing mainHead against the task head, b.txt and d.txt are absent on the left and
            // show up, while c.txt is the same revision on both sides and does not; the root entry
            // is filtered out.
            Assert.Equal(new[] { "/b.txt", "/d.txt" },
                diffs.ConvertAll(diff => diff.Diff.Path).FindAll(path => path != "/").ToArray());
        }

        /// <summary>
        /// Checks in one new file on the named branch, over the head's whole tree, with the file's
        /// own path as UTF-8 content; returns the new changeset id.
        /// </summary>
        static long CheckinOn(RepositoryData repository, string branchName, string path)
        {
            BranchInfo branch = repository.GetBranch(branchName);
            return repository.Checkin(branch, "test data", Environment.UserName,
                repository.GetTree(branch.Changeset).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { path, Encoding.UTF8.GetBytes(path) } }).ChangesetId;
        }

        /// <summary>
        /// Checks in on /main: starts from the head's tree, drops each removed path, and passes
        /// contents as UTF-8 bytes keyed by path; returns the new changeset id.
        /// </summary>
        static long Checkin(RepositoryData repository, Dictionary<string, string> contents, params string[] removed)
        {
            BranchInfo main = repository.GetBranch("/main");
            Dictionary<string, byte[]> newContents = new Dictionary<string, byte[]>();
            foreach (KeyValuePair<string, string> content in contents)
                newContents[content.Key] = content.Value == null ? null : Encoding.UTF8.GetBytes(content.Value);
            Dictionary<string, RevisionInfo> tree = repository.GetTree(main.Changeset).GetRevisionsByPath();
            foreach (string path in removed)
                tree.Remove(path);
            return repository.Checkin(main, "test data", Environment.UserName, tree, newContents).ChangesetId;
        }
    }
}
