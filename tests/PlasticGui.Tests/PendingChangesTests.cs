/*
 * Tests how pending changes and shelves reach the GUI by driving the real updaters, status
 * calculation and newer-changes detection against a TestWorkspace on disk. xUnit builds a new
 * instance for each test, so every test gets a fresh workspace, and Dispose removes it afterwards.
 * Small fakes at the bottom of the class stand in for the view, the change detector and the shelve
 * notification, and they record what the updaters hand them so the asserts can read it back.
 * StatusOptionsFollowThePendingChangesPreferences changes the process-wide PlasticGuiConfig rather
 * than anything per workspace.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Common.FsNodeReaders;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit runs test classes that share a collection name one after another, so classes that
    /// touch the shared config folder don't run in parallel.
    /// </summary>
    [Collection("ConfigFolder")]
    public class PendingChangesTests : IDisposable
    {
        public PendingChangesTests()
        {
            mWk = new TestWorkspace();
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void UpdaterShowsFilesChangedOnDiskByCategory()
        {
            // Each argument is a name=content pair, and all three files are checked in before the
            // disk is changed.
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta", "c.txt=gamma");

            mWk.Write("a.txt", "alpha changed");
            File.Delete(mWk.GetPath("b.txt"));
            Directory.CreateDirectory(mWk.GetPath("docs"));
            // c.txt is moved into a new folder, and the expected result reports it once, as
            // docs/c.txt with its old path, rather than as a delete plus a private file.
            File.Move(mWk.GetPath("c.txt"), mWk.GetPath("docs/c.txt"));
            mWk.Write("new.txt", "new");

            PendingChangesView view = new PendingChangesView();
            // Nothing else is called after construction, so the assert relies on the constructor
            // computing the status and calling Show on the view right away.
            new PendingChangesUpdater(mWk.Info, null, null, view,
                new CheckPendingChanges.CalculatePendingChanges(), view);

            // The expected entries are sorted by path, so the assert also checks the order in
            // which changes are listed.
            Assert.Equal(
                new[]
                {
                    "a.txt " + ChangeTypes.Changed,
                    "b.txt " + ChangeTypes.LocallyDeleted,
                    "docs/c.txt " + ChangeTypes.MovedChanged + " from c.txt",
                    "new.txt " + ChangeTypes.Private,
                },
                view.Shown.WorkspaceStatusResult.Changes.ConvertAll(c => mWk.Describe(c)));
        }

        [Fact]
        public void AnAddedFileOnDiskIsAnAddedFileAndItsFolderIsNot()
        {
            Directory.CreateDirectory(mWk.GetPath("docs"));
            mWk.Write("docs/new.txt", "new");
            // Both entries carry the same Added change type and differ only in whether the path is
            // a file or a directory on disk.
            ChangeInfo file = new ChangeInfo { Path = mWk.GetPath("docs/new.txt"), ChangeTypes = ChangeTypes.Added };
            ChangeInfo folder = new ChangeInfo { Path = mWk.GetPath("docs"), ChangeTypes = ChangeTypes.Added };

            Assert.True(PendingChangesSelectionOperations.IsAddedFile(file));
            Assert.False(PendingChangesSelectionOperations.IsAddedFile(folder));
        }

        [Fact]
        public void StatusOptionsFollowThePendingChangesPreferences()
        {
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            File.Delete(mWk.GetPath("a.txt"));
            File.Move(mWk.GetPath("b.txt"), mWk.GetPath("c.txt"));
            mWk.Write("new.txt", "new");

            // With privates hidden and manual moves not calculated, new.txt and the new c.txt drop
            // out, and the rename of b.txt shows up only as its deletion.
            PlasticGuiConfig.Get().Configuration.CommitShowPrivates = false;
            PlasticGuiConfig.Get().Configuration.CommitCalculateManuallyMoved = false;

            Assert.Equal(
                new[] { "a.txt " + ChangeTypes.LocallyDeleted, "b.txt " + ChangeTypes.LocallyDeleted },
                GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                    PendingChangesOptions.GetMovedMatchingOptions()).Changes.ConvertAll(c => mWk.Describe(c)));
        }

        [Fact]
        public void AutoUpdateWaitsForNewChangesOnDisk()
        {
            PendingChangesView view = new PendingChangesView();
            NewChangesInWk newChanges = new NewChangesInWk();
            // Passing the fake detector makes updates depend on its Detected answer rather than on
            // a scan of the disk.
            PendingChangesUpdater updater = new PendingChangesUpdater(mWk.Info, newChanges, null, view,
                new CheckPendingChanges.CalculatePendingChanges(), view);
            Assert.True(view.Hidden);

            mWk.Write("new.txt", "new");
            // The wait time is set to zero and the test sleeps 50 ms, so the view stays hidden
            // only because the detector still reports no changes, not because of a timer.
            updater.SetAutoUpdateMaxWaitTimeForTesting(0);
            System.Threading.Thread.Sleep(50);
            updater.AutoUpdate();
            Assert.True(view.Hidden);

            // Once the detector reports a change, the same AutoUpdate call shows one entry, the
            // new.txt written above.
            newChanges.Changed = true;
            System.Threading.Thread.Sleep(50);
            updater.AutoUpdate();
            Assert.Single(view.Shown.WorkspaceStatusResult.Changes);
        }

        [Fact]
        public void ShelvedChangesUpdaterShowsTheShelveLeftBeforeASwitch()
        {
            mWk.CheckinFiles("a.txt=alpha");
            ShelvedChangesNotification notification = new ShelvedChangesNotification();
            ShelvedChangesUpdater updater = new ShelvedChangesUpdater(mWk.Info, null, null,
                new CalculateShelvedChanges(new BaseCommandsImpl()), notification);
            Assert.Null(notification.Shelve);

            mWk.Write("a.txt", "alpha changed");
            // Shelving before a switch also reverts the local edit, which the last assert checks,
            // and the updater then finds the shelve only when Update runs.
            long shelveId = mWk.Api.ShelvePendingChangesBeforeSwitch(mWk.Info, null);
            updater.Update(DateTime.Now);

            Assert.Equal(shelveId, notification.Shelve.ChangesetId);
            Assert.Equal("alpha", mWk.Read("a.txt"));
        }

        [Fact]
        public void NewerChangesAreDetectedWhenAChangedFileHasANewerRevisionOnTheBranch()
        {
            // The local edit alone isn't a newer change, because the loaded changeset is still the
            // branch head.
            long first = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            mWk.Write("a.txt", "alpha here");
            Assert.False(NewerChangesDetector.AreNewerChangesDetected(mWk.Info, mWk.Api.GetWorkingBranch(mWk.Info)));

            mWk.CheckinFiles("a.txt=alpha there");
            // The loaded changeset is set back to the first checkin, so the branch head is now
            // newer than what the workspace loaded while a.txt is edited locally.
            Codice.CM.WorkspaceServer.WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "alpha here");
            Assert.True(NewerChangesDetector.AreNewerChangesDetected(mWk.Info, mWk.Api.GetWorkingBranch(mWk.Info)));
        }

        /// <summary>
        /// Keeps the last shelve passed to Show; Hide sets it back to null, so a null Shelve means
        /// nothing is shown.
        /// </summary>
        class ShelvedChangesNotification : CheckShelvedChanges.IUpdateShelvedChangesNotification
        {
            internal ChangesetInfo Shelve;

            void CheckShelvedChanges.IUpdateShelvedChangesNotification.Show(
                WorkspaceInfo wkInfo, RepositorySpec repSpec, ChangesetInfo shelveInfo)
            {
                Shelve = shelveInfo;
            }

            void CheckShelvedChanges.IUpdateShelvedChangesNotification.Hide(WorkspaceInfo wkInfo)
            {
                Shelve = null;
            }
        }

        /// <summary>
        /// Detected returns whatever the test last set, so the test decides when the updater may
        /// refresh.
        /// </summary>
        class NewChangesInWk : INewChangesInWk
        {
            internal bool Changed;

            bool INewChangesInWk.Detected()
            {
                return Changed;
            }
        }

        /// <summary>
        /// One object serves as both the view and the show/hide target; Show stores the status and
        /// clears Hidden, and HasUnsavedChanges always returns false.
        /// </summary>
        class PendingChangesView :
            CheckPendingChanges.IPendingChangesView, CheckPendingChanges.IUpdatePendingChanges
        {
            internal PendingChangesStatus Shown;
            internal bool Hidden;

            bool CheckPendingChanges.IPendingChangesView.HasUnsavedChanges(WorkspaceInfo wkInfo)
            {
                return false;
            }

            void CheckPendingChanges.IPendingChangesView.Refresh(
                WorkspaceInfo wkInfo, PendingChangesStatus pendingChangesStatus)
            {
            }

            void CheckPendingChanges.IUpdatePendingChanges.Show(
                WorkspaceInfo wkInfo, PendingChangesStatus pendingChangesStatus)
            {
                Shown = pendingChangesStatus;
                Hidden = false;
            }

            void CheckPendingChanges.IUpdatePendingChanges.Hide(WorkspaceInfo wkInfo)
            {
                Hidden = true;
            }
        }

        readonly TestWorkspace mWk;
    }
}
