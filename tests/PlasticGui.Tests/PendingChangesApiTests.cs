/*
 * Tests the pending-changes API against a real workspace that is created for each test and
 * disposed afterwards. Each test checks in a file, edits it on disk, drives the API, then reads
 * the repository directly to confirm what was stored. In the shelving test the later checkin still
 * stores the edit, so shelving with these options leaves the changes pending.
 */
using System;
using System.Text;

using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit runs the classes in one collection one after another, not in parallel.
    /// </summary>
    [Collection("ConfigFolder")]
    public class PendingChangesApiTests : IDisposable
    {
        public PendingChangesApiTests()
        {
            mWk = new TestWorkspace();
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void ApiShelvesAndThenChecksInThePendingChanges()
        {
            mWk.CheckinFiles("a.txt=one");
            mWk.Write("a.txt", "two");
            // Reads changesets and shelves straight from repository data, not through the API
            // under test.
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);

            // Precondition: the edit must count as pending before the shelve.
            Assert.True(mWk.Api.HasPendingChangesBeforeShelving(mWk.Info));
            long shelve = mWk.Api.ShelvePendingChangesWithOptions(mWk.Info, "saved", ShelveOptions.ThrowOnError);
            long changeset = mWk.Api.CheckinPendingChanges(mWk.Info, "done");

            Assert.Equal("saved", repository.GetShelve(shelve).Info.Comment);
            Assert.Equal("two", Encoding.UTF8.GetString(
                repository.GetContent(repository.GetTree(changeset).GetRevision("/a.txt").Id)));
            // Passes only if the checkin consumed every pending change.
            Assert.False(mWk.Api.HasPendingChangesBeforeShelving(mWk.Info));
        }

        [Fact]
        public void ApiChecksInTheChangesOfAGluonWorkspace()
        {
            mWk.CheckinFiles("a.txt=one");
            // Switching mode before the edit means the change is made and checked in as a Gluon
            // workspace.
            mWk.Api.SetAsGluonWorkspace(mWk.Info);
            mWk.Write("a.txt", "two");
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);

            long changeset = mWk.Api.CheckinPendingChanges(mWk.Info, "done");

            Assert.Equal("two", Encoding.UTF8.GetString(
                repository.GetContent(repository.GetTree(changeset).GetRevision("/a.txt").Id)));
        }

        readonly TestWorkspace mWk;
    }
}
