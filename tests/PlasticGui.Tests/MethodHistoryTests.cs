/*
 * Builds a file's history on /main and asks MethodHistoryController for the history of one method
 * in it. The first test commits straight to the repository. Its three revisions of Cart.cs differ
 * in which method changed, so each revision gets a different status. The second test commits
 * through a workspace and opens the view for a local path. In both, Initialize must come before
 * Refresh, and Refresh signals a ManualResetEvent when it finishes; the test waits on that event
 * before reading Exception, DeclarationName or TotalRevs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using Codice.CM.Common;
using Codice.CM.Server;
using PlasticGui.WorkspaceWindow.MethodHistory;
using Xunit;

namespace PlasticGui.Tests
{
    public class MethodHistoryTests : RepositoryTest
    {
        const string Cart = "namespace Shop\n{\n    class Cart\n    {\n        int Count(int first, int second)\n        {\n            return {0};\n        }\n{1}    }\n}\n";

        [Fact]
        public void MethodRevisionsAcrossChangesetsAreFound()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            // This first check-in takes changeset 1, so the three Cart.cs check-ins become
            // changesets 2, 3 and 4, as the expected statuses show.
            Checkin(repository, "/", null);
            Checkin(repository, "/Cart.cs", Cart.Replace("{0}", "first + second").Replace("{1}", ""));
            Checkin(repository, "/Cart.cs", Cart.Replace("{0}", "first + second").Replace("{1}", "        void Add(int item) { }\n"));
            // Only the body of Count changes here, from a sum to a product.
            long last = Checkin(repository, "/Cart.cs", Cart.Replace("{0}", "first * second").Replace("{1}", "        void Add(int item) { }\n"));
            RevisionInfo revInfo = repository.GetTree(last).GetRevision("/Cart.cs");

            MethodHistoryController controller = new MethodHistoryController();
            controller.Initialize(new MethodHistoryController.ViewInfo(
                mWkInfo, "Cart.cs", null, mRepSpec, "revid:" + revInfo.Id + "@" + mRepSpec, 5, 13, false));
            ManualResetEvent done = new ManualResetEvent(false);
            controller.Refresh(done);
            // Refresh completes in the background. Waiting at most 30 seconds makes a hung refresh
            // fail the test instead of blocking it.
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));

            Assert.Null(controller.Exception);
            Assert.Equal("Shop.Cart.Count", controller.DeclarationName);
            Assert.Equal(3, controller.TotalRevs);
            List<string> statuses = new List<string>();
            foreach (MethodHistoryRevision rev in controller.GetPreparedRevisions())
                statuses.Add(rev.Revision.Changeset + ":" + rev.Status);
            controller.Dispose();
            // Revisions come newest first. Changeset 4 changed Count's body. Changeset 3 only
            // added Add, so Count is NotChanged. Changeset 2 introduced Count.
            Assert.Equal(new List<string> { "4:Changed", "3:NotChanged", "2:Added" }, statuses);
        }

        [Fact]
        public void ACheckedOutViewOfAFileThatIsNotCheckedOutShowsItsRevisions()
        {
            string path = System.IO.Path.Combine(mWkInfo.ClientPath, "Cart.cs");
            System.IO.File.WriteAllText(path, Cart.Replace("{0}", "first + second").Replace("{1}", ""));
            Codice.CM.WorkspaceServer.WorkspaceOperations.Checkin(mWkInfo, new[] { mWkInfo.ClientPath }, "cart");
            System.IO.File.WriteAllText(path, Cart.Replace("{0}", "first * second").Replace("{1}", ""));
            Codice.CM.WorkspaceServer.WorkspaceOperations.Checkin(mWkInfo, new[] { mWkInfo.ClientPath }, "product");
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            // The revision is taken from the head changeset of /main, which holds the second
            // check-in.
            RevisionInfo revInfo = repository.GetTree(repository.GetBranch("/main").Changeset).GetRevision("/Cart.cs");

            MethodHistoryController controller = new MethodHistoryController();
            controller.Initialize(new MethodHistoryController.ViewInfo(
                mWkInfo, "Cart.cs", path, mRepSpec, "revid:" + revInfo.Id + "@" + mRepSpec, 5, 13, true));
            ManualResetEvent done = new ManualResetEvent(false);
            controller.Refresh(done);
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));

            Assert.Null(controller.Exception);
            // The two workspace check-ins give two revisions, even though the view is opened with
            // the local path and the last argument set to true.
            Assert.Equal(2, controller.TotalRevs);
            controller.Dispose();
        }

        /// <summary>
        /// Commits one path on top of the current head of /main and returns the new changeset id. A
        /// null content is passed on as null bytes, which is how the root entry "/" is committed.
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
