/*
 * Exercises applying, deleting and discarding shelves against the repository that the
 * RepositoryTest base sets up through mRepSpec, mWkInfo and mGuiMessage. CallRecorder.Create
 * returns an implementation of an interface together with a recorder of each call it receives,
 * keyed by method name and kept with its arguments. BuildShelve creates shelves directly in the
 * in-process repository server, and GetRepository reaches the same storage so the tests can check
 * what is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.QueryViews.Shelves;
using PlasticGui.WorkspaceWindow.Topbar;
using Xunit;

namespace PlasticGui.Tests
{
    public class ShelvesTests : RepositoryTest
    {
        [Fact]
        public void ApplyingAShelveCherryPicksItThroughTheMergeView()
        {
            ChangesetInfo shelve = BuildShelve();

            CallRecorder launcher;
            ShelveOperations.ApplyShelveInWorkspace(
                mRepSpec, shelve,
                CallRecorder.Create<IMergeViewLauncher>(out launcher),
                CallRecorder.Create<IProgressOperationHandler>(out _));

            // The arguments are checked by position: the shelve object itself is passed as the
            // second argument, and the merge type is a changeset cherry pick.
            object[] arguments = launcher.CallsTo("MergeFrom").Last();
            Assert.Same(shelve, arguments[1]);
            Assert.Equal(EnumMergeType.ChangesetCherryPick, arguments[2]);
        }

        [Fact]
        public void DeletingAShelveAsksFirstThenDeletesItAndReportsAMissingShelve()
        {
            CallRecorder view;
            CallRecorder updater;
            IRefreshableView refreshableView = CallRecorder.Create<IRefreshableView>(out view);
            IShelvedChangesUpdater shelvedChangesUpdater = CallRecorder.Create<IShelvedChangesUpdater>(out updater);
            List<ChangesetInfo> shelves = new List<ChangesetInfo> { BuildShelve() };

            // With a Negative answer the question is asked once, nothing is deleted, and the view
            // and updater get no calls.
            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Negative;
            ShelveOperations.DeleteShelve(
                new List<RepositorySpec> { mRepSpec }, shelves, refreshableView,
                CallRecorder.Create<IProgressControls>(out _), shelvedChangesUpdater);
            Assert.Single(mGuiMessage.Questions);
            Assert.Single(GetRepository().GetShelves());

            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Positive;
            ShelveOperations.DeleteShelve(
                new List<RepositorySpec> { mRepSpec }, shelves, refreshableView,
                CallRecorder.Create<IProgressControls>(out _), shelvedChangesUpdater);
            Assert.Empty(GetRepository().GetShelves());
            // Each recorder's calls are reduced to their method names. Only the accepted delete
            // refreshed the view and updated the shelved changes, once each.
            Assert.Equal(new[] { "Refresh" }, view.Calls.ConvertAll(call => call.Key));
            Assert.Equal(new[] { "Update" }, updater.Calls.ConvertAll(call => call.Key));

            // Deleting the same, now missing, shelve throws with its changeset id in the message.
            // The view still has its single earlier Refresh call.
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() =>
                ShelveOperations.DeleteShelve(
                    new List<RepositorySpec> { mRepSpec }, shelves, refreshableView,
                    CallRecorder.Create<IProgressControls>(out _), shelvedChangesUpdater));
            Assert.Contains(shelves[0].ChangesetId.ToString(), error.Message);
            Assert.Single(view.Calls);
        }

        [Fact]
        public void DiscardingShelvedChangesAsksUnlessToldNotTo()
        {
            CallRecorder notification;
            CallRecorder updater;
            CheckShelvedChanges.IUpdateShelvedChangesNotification notificationPanel =
                CallRecorder.Create<CheckShelvedChanges.IUpdateShelvedChangesNotification>(out notification);
            IShelvedChangesUpdater shelvedChangesUpdater = CallRecorder.Create<IShelvedChangesUpdater>(out updater);
            ChangesetInfo shelve = BuildShelve();
            // Gives the test a default configuration held in memory. The same call at the end
            // resets it, so the confirmation flag that this test turns off doesn't carry over.
            PlasticGuiConfig.InitAsDefaultInMemory();

            // Button2 with the check box ticked turns off future confirmations. That first call
            // makes no notification-panel calls and disables, then re-enables, the shelved-changes
            // updater.
            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Button2;
            mGuiMessage.CheckBoxAnswer = true;
            ShelvedChangesNotificationPanelOperations.DiscardShelvedChanges(
                mWkInfo, shelve, notificationPanel, shelvedChangesUpdater, null, null);

            Assert.Empty(notification.Calls);
            Assert.Equal(new[] { "Disable", "Enable" }, updater.Calls.ConvertAll(call => call.Key));
            Assert.False(PlasticGuiConfig.Get().Configuration.AskForConfirmationToDiscardShelve);

            mGuiMessage.Questions.Clear();
            // With the flag off, the second discard asks nothing, removes the shelve and hides the
            // notification panel.
            ShelvedChangesNotificationPanelOperations.DiscardShelvedChanges(
                mWkInfo, shelve, notificationPanel, shelvedChangesUpdater, null, null);
            Assert.Empty(mGuiMessage.Questions);
            Assert.Empty(GetRepository().GetShelves());
            Assert.Equal(new[] { "Hide" }, notification.Calls.ConvertAll(call => call.Key));

            PlasticGuiConfig.InitAsDefaultInMemory();
        }

        ChangesetInfo BuildShelve()
        {
            // The shelve is built on the head changeset of the main branch with an empty contents
            // dictionary, and only its ChangesetInfo is kept.
            return GetRepository().CreateShelve(Plastic.API.GetMainBranch(mRepSpec).Changeset, "for later",
                Environment.UserName, new Dictionary<string, byte[]>()).Info;
        }

        Codice.CM.Server.RepositoryData GetRepository()
        {
            // The repository is looked up by the spec's server and name.
            return Codice.CM.Server.RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
        }
    }
}
