/*
 * Tests the changeset explorer and diff annotations over an in-memory repository read through
 * mRepository. One scenario loads a branch's changesets into a recorded panel and filters them by
 * text. It then loads a selected changeset's diffs, metadata and annotations. Another checks
 * branch-based annotations, including the null results for another repository and for a revision.
 * A third diffs every changeset of a branch at once. Checkin writes one file per changeset on top
 * of the branch head's tree, and GetRevision reads a path's revision back from a changeset's tree.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.Common;
using Codice.CM.Client.Gui;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Server;
using Codice.Utils;
using PlasticGui.Diff;
using PlasticGui.Diff.Annotate;
using PlasticGui.WorkspaceWindow.Diff.Type;
using Xunit;
using ReviewType = PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type;

namespace PlasticGui.Tests
{
    public class ExploreChangesetsTests : RepositoryTest
    {
        [Fact]
        public void ExploringABranchListsItsChangesetsAndShowsTheDiffsOfTheSelectedOne()
        {
            ChangesetInfo first = Checkin("first files", "/a.txt", "one\ntwo\n");
            ChangesetInfo second = Checkin("second change", "/a.txt", "one\nTWO\n");
            BranchInfo main = mRepository.GetBranch("/main");
            // A changeset with no new contents, which the listed changesets below leave out.
            mRepository.Checkin(main, "no revisions", Environment.UserName,
                mRepository.GetTree(main.Changeset).GetRevisionsByPath(), new Dictionary<string, byte[]>());
            CallRecorder diffsPanel;
            CallRecorder changesetsPanel;
            ExploreChangesets explore = new ExploreChangesets(
                CallRecorder.Create<IShowDiffs>(out diffsPanel),
                CallRecorder.Create<ExploreChangesets.IChangesetsPanel>(out changesetsPanel));
            // The branch and repository must be set before LoadChangesets can list anything.
            explore.SetBranchInfo(main, mRepSpec);

            // The first SetChangesetList call gets changeset 0 and the two file changesets;
            // filtering on "second" makes a second call with only the matching one.
            explore.LoadChangesets("second");

            List<object[]> lists = changesetsPanel.CallsTo("SetChangesetList");
            Assert.Equal(new[] { 0, first.ChangesetId, second.ChangesetId },
                ((List<ChangesetInfo>)lists[0][0]).ConvertAll(cset => cset.ChangesetId));
            Assert.Equal(second.ChangesetId, Assert.Single((List<ChangesetInfo>)lists[1][0]).ChangesetId);

            explore.LoadChangesetDiffs(second, ShowChangesetDiffsDataCalculator.BuildForWindows(
                mWkInfo, new BranchResolver(), "IgnoreEol", "utf-8", new GetDifferences()), new CancelToken());

            ShowDiffsData data = (ShowDiffsData)Assert.Single(diffsPanel.CallsTo("For"))[0];
            Assert.Equal("/a.txt", Assert.Single(data.Diffs, diff => diff.Diff.Path == "/a.txt").Diff.Path);
            Assert.Equal("second change", data.Metadata.Comment);
            Assert.Equal(ShortGuid.Get(second.GUID.ToString()), data.Metadata.ObjectShortGuid);
            List<DiffAnnotation> annotations = data.WindowsParameters.AnnotateLoader.LoadAnnotations(mWkInfo,
                MountPoint.BuildNotLoadedRootMountPoint(mRepSpec), GetRevision(second, "/a.txt"), ".txt", null);
            Assert.Equal(new[] { false, true }, annotations.ConvertAll(annotation => annotation.IsChangedInDiff));
        }

        [Fact]
        public void BranchAnnotationsMarkTheLinesWrittenOnTheBranch()
        {
            Checkin("on main", "/a.txt", "one\ntwo\n");
            // The task branch starts at main's head, where a.txt already has two lines.
            BranchInfo task = mRepository.CreateBranch("/main/task", mRepository.GetBranch("/main").Changeset,
                "", Environment.UserName);
            ChangesetInfo onTask = Checkin("on task", "/a.txt", "one\ntwo\nthree\n", task);

            IDiffAnnotateLoader<DiffAnnotation> loader = BuildDiffAnnotateLoader.FromObjectInfo(
                mRepSpec, task, "IgnoreEol", "utf-8");

            List<DiffAnnotation> annotations = loader.LoadAnnotations(mWkInfo,
                MountPoint.BuildNotLoadedRootMountPoint(mRepSpec), GetRevision(onTask, "/a.txt"), ".txt", null);
            // Only the third line, added on the task branch, is marked; the two lines from main
            // are not.
            Assert.Equal(new[] { false, false, true }, annotations.ConvertAll(annotation => annotation.IsChangedInDiff));
            // A mount point for another repository name gives null, and a loader built from a
            // revision instead of a branch is null.
            Assert.Null(loader.LoadAnnotations(mWkInfo, MountPoint.BuildNotLoadedRootMountPoint(
                new RepositorySpec { Name = "other", Server = mRepSpec.Server }), GetRevision(onTask, "/a.txt"),
                ".txt", null));
            Assert.Null(BuildDiffAnnotateLoader.FromObjectInfo(mRepSpec, GetRevision(onTask, "/a.txt")));
        }

        [Fact]
        public void ExploringTheEntireBranchShowsTheDiffsOfAllItsChangesets()
        {
            Checkin("on main", "/a.txt", "one\n");
            BranchInfo task = mRepository.CreateBranch("/main/task", mRepository.GetBranch("/main").Changeset,
                "", Environment.UserName);
            Checkin("first on task", "/a.txt", "ONE\n", task);
            // The branch is fetched again so this check-in builds on the head that the previous
            // one moved.
            Checkin("second on task", "/b.txt", "bee\n", mRepository.GetBranch("/main/task"));
            CallRecorder diffsPanel;
            ReviewType.ExploreEntireBranch explore = new ReviewType.ExploreEntireBranch(mRepSpec,
                new ReviewType.ShowDiffsData { Metadata = new DiffViewObjectMetadata { RepObject = task } },
                CallRecorder.Create<ReviewType.IShowDiffs>(out diffsPanel),
                ReviewType.ShowBranchDiffsDataCalculator.BuildForWindows(
                    mWkInfo, new BranchResolver(), "IgnoreEol", "utf-8", new GetDifferences()));

            explore.Refresh(null, true, null, null);

            ReviewType.ShowDiffsData data = (ReviewType.ShowDiffsData)Assert.Single(diffsPanel.CallsTo("For"))[0];
            // Both files changed on the branch across its two changesets appear together; the root
            // entry is filtered out.
            Assert.Equal(new[] { "/a.txt", "/b.txt" }, data.Diffs.ConvertAll(diff => diff.Diff.Path).FindAll(path => path != "/").ToArray());
            Assert.Equal("/main/task", data.Metadata.ObjectName);
        }

        RevisionInfo GetRevision(ChangesetInfo changeset, string path)
        {
            return mRepository.GetTree(changeset.ChangesetId).GetRevisionsByPath()[path];
        }

        /// <summary>
        /// Defaults to /main, and each call also passes the root with null content next to the
        /// file.
        /// </summary>
        ChangesetInfo Checkin(string comment, string path, string content, BranchInfo branch = null)
        {
            branch = branch ?? mRepository.GetBranch("/main");
            Dictionary<string, RevisionInfo> tree = mRepository.GetTree(branch.Changeset).GetRevisionsByPath();
            return mRepository.Checkin(branch, comment, Environment.UserName, tree,
                new Dictionary<string, byte[]> { { "/", null }, { path, Encoding.UTF8.GetBytes(content) } });
        }

        /// <summary>
        /// Looked up from the server on every access rather than stored.
        /// </summary>
        RepositoryData mRepository => RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
    }
}
