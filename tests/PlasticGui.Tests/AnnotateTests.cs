/*
 * Tests the annotate view operations against a repository built by check-ins on /main. One test
 * fills the view for a file that is also changed locally, then checks each line's changeset or
 * local label, its author and its colour regions. The other test asks twice for the parent
 * revision's annotation. Recorders made by CallRecorder implement the view, progress and message
 * interfaces, and the asserts read the arguments those recorders captured. Each test first checks
 * in the root path with no content, then the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.Common;
using Codice.CM.Client.Gui;
using Codice.CM.Common;
using Codice.CM.Server;
using PlasticGui.WorkspaceWindow.Annotate;
using Xunit;

namespace PlasticGui.Tests
{
    public class AnnotateTests : RepositoryTest
    {
        [Fact]
        public void LinesAreAnnotatedWithTheirChangesetAuthorAndAgeColour()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            Checkin(repository, "/", null);
            // The line "one" is the same in both changesets, so it stays annotated with first,
            // while "TWO" and "three" come from second.
            long first = Checkin(repository, "/notes.txt", "one\ntwo\n");
            long second = Checkin(repository, "/notes.txt", "one\nTWO\nthree\n");
            RevisionInfo revInfo = repository.GetTree(second).GetRevision("/notes.txt");
            string localPath = Path.Combine(mWkInfo.ClientPath, "notes.txt");
            // The local copy adds a fourth line that no changeset holds, so that line must carry
            // the local revision label instead of a changeset.
            File.WriteAllText(localPath, "one\nTWO\nthree\nfour\n");

            CallRecorder view;
            // Only the Changeset and Author fields are requested, which is why each expected
            // metadata line below has exactly those two columns.
            AnnotateViewOperations.Refresh(
                mWkInfo, mRepSpec, revInfo, "/notes.txt", localPath, null, null,
                new AnnotateMetadataOptions { Fields = AnnotateFields.Changeset | AnnotateFields.Author },
                CallRecorder.Create<IProgressControls>(out _),
                CallRecorder.Create<AnnotateViewOperations.IAnnotateView>(out view),
                new NavigationList<RevisionInfo>(), true);

            // Assert.Single fails unless Fill was called exactly once; element 0 is that call's
            // first argument, the view data.
            AnnotateViewData data = (AnnotateViewData)Assert.Single(view.CallsTo("Fill"))[0];
            Assert.Equal("one\nTWO\nthree\nfour\n", data.Content);
            string user = Environment.UserName;
            string local = PlasticLocalization.GetString(PlasticLocalization.Name.AnnotateLocalRevision);
            // Metadata is split on Environment.NewLine, while Content is compared with \n. The
            // metadata line for "TWO" (index 1) is not checked.
            string[] metadata = data.Metadata.Content.Split(Environment.NewLine);
            // The changeset column is left-aligned and padded to the local label's length. For
            // example, with a 5-character label and changeset 2, "{0,-5}" turns "cs:2" into "cs:2
            // ". A longer value is not cut. One space comes before the column and two come after
            // it.
            Assert.Equal(" " + string.Format("{0,-" + local.Length + "}", "cs:" + first) + "  " + user, metadata[0]);
            Assert.Equal(" " + string.Format("{0,-" + local.Length + "}", "cs:" + second) + "  " + user, metadata[2]);
            Assert.Equal(" " + local + "  " + user, metadata[3]);
            // No exact colour is required: region 1 must match region 2, and region 0 must differ
            // from region 1.
            Assert.Equal(data.Metadata.Regions[1].Color, data.Metadata.Regions[2].Color);
            Assert.NotEqual(data.Metadata.Regions[0].Color, data.Metadata.Regions[1].Color);
        }

        [Fact]
        public void AnnotateParentRevisionRefreshesTheViewOrSaysThereIsNone()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            Checkin(repository, "/", null);
            long first = Checkin(repository, "/notes.txt", "one\n");
            long second = Checkin(repository, "/notes.txt", "two\n");
            RevisionInfo firstRev = repository.GetTree(first).GetRevision("/notes.txt");
            CallRecorder view;
            CallRecorder message;
            AnnotateViewOperations.IAnnotateView annotateView =
                CallRecorder.Create<AnnotateViewOperations.IAnnotateView>(out view);
            GuiMessage.IGuiMessage guiMessage = CallRecorder.Create<GuiMessage.IGuiMessage>(out message);

            // The parent of the second revision is the first, so this call should refresh the view
            // with firstRev.
            AnnotateMenuOperations.AnnotateParentRevision(annotateView, new AnnotateViewParams(
                mRepSpec, repository.GetTree(second).GetRevision("/notes.txt"), "/notes.txt", null), guiMessage);
            // The first revision has no parent, so this call must show the no-previous-revision
            // message instead of refreshing.
            AnnotateMenuOperations.AnnotateParentRevision(annotateView, new AnnotateViewParams(
                mRepSpec, firstRev, "/notes.txt", null), guiMessage);

            // Single here also proves that the second call made no Refresh.
            AnnotateViewParams parent = (AnnotateViewParams)Assert.Single(view.CallsTo("Refresh"))[0];
            Assert.Equal(firstRev.Id, parent.RevInfo.Id);
            // The message text is the second argument passed to ShowMessage.
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.AnnotateNoPreviousRevision),
                Assert.Single(message.CallsTo("ShowMessage"))[1]);
        }

        /// <summary>
        /// Checks in one path on top of the head of /main, with the current user as author, and
        /// returns the new changeset id. Calls build on each other in order. A null content is
        /// passed as null, as the tests do for "/".
        /// </summary>
        static long Checkin(RepositoryData repository, string path, string content)
        {
            BranchInfo main = repository.GetBranch("/main");
            Dictionary<string, byte[]> newContents = new Dictionary<string, byte[]>();
            newContents[path] = content == null ? null : Encoding.UTF8.GetBytes(content);
            Dictionary<string, RevisionInfo> tree = repository.GetTree(main.Changeset).GetRevisionsByPath();
            return repository.Checkin(main, "test data", Environment.UserName, tree, newContents).ChangesetId;
        }
    }
}
