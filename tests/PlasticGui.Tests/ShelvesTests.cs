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
            ChangesetInfo shelve = BuildShelve(-1);

            CallRecorder launcher;
            ShelveOperations.ApplyShelveInWorkspace(
                mRepSpec, shelve,
                CallRecorder.Create<IMergeViewLauncher>(out launcher),
                CallRecorder.Create<IProgressOperationHandler>(out _));

            object[] arguments = launcher.CallsTo("MergeFrom").Last();
            Assert.Same(shelve, arguments[1]);
            Assert.Equal(EnumMergeType.ChangesetCherryPick, arguments[2]);
        }

        [Fact]
        public void DeletingAShelveAsksFirstAndReportsAMissingShelve()
        {
            CallRecorder view;
            CallRecorder updater;
            IRefreshableView refreshableView = CallRecorder.Create<IRefreshableView>(out view);
            IShelvedChangesUpdater shelvedChangesUpdater = CallRecorder.Create<IShelvedChangesUpdater>(out updater);
            List<ChangesetInfo> shelves = new List<ChangesetInfo> { BuildShelve(-7) };

            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Negative;
            ShelveOperations.DeleteShelve(
                new List<RepositorySpec> { mRepSpec }, shelves, refreshableView,
                CallRecorder.Create<IProgressControls>(out _), shelvedChangesUpdater);
            Assert.Single(mGuiMessage.Questions);

            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Positive;
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() =>
                ShelveOperations.DeleteShelve(
                    new List<RepositorySpec> { mRepSpec }, shelves, refreshableView,
                    CallRecorder.Create<IProgressControls>(out _), shelvedChangesUpdater));
            Assert.Contains("-7", error.Message);
            Assert.Empty(view.Calls);
            Assert.Empty(updater.Calls);
        }

        [Fact]
        public void DiscardingShelvedChangesAsksUnlessToldNotTo()
        {
            CallRecorder notification;
            CallRecorder updater;
            CheckShelvedChanges.IUpdateShelvedChangesNotification notificationPanel =
                CallRecorder.Create<CheckShelvedChanges.IUpdateShelvedChangesNotification>(out notification);
            IShelvedChangesUpdater shelvedChangesUpdater = CallRecorder.Create<IShelvedChangesUpdater>(out updater);
            ChangesetInfo shelve = BuildShelve(-3);
            PlasticGuiConfig.InitAsDefaultInMemory();

            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Button2;
            mGuiMessage.CheckBoxAnswer = true;
            ShelvedChangesNotificationPanelOperations.DiscardShelvedChanges(
                mWkInfo, shelve, notificationPanel, shelvedChangesUpdater, null, null);

            Assert.Empty(notification.Calls);
            Assert.Equal(new[] { "Disable", "Enable" }, updater.Calls.ConvertAll(call => call.Key));
            Assert.False(PlasticGuiConfig.Get().Configuration.AskForConfirmationToDiscardShelve);

            mGuiMessage.Questions.Clear();
            Assert.Throws<InvalidOperationException>(() =>
                ShelvedChangesNotificationPanelOperations.DiscardShelvedChanges(
                    mWkInfo, shelve, notificationPanel, shelvedChangesUpdater, null, null));
            Assert.Empty(mGuiMessage.Questions);
            Assert.Equal(new[] { "Hide" }, notification.Calls.ConvertAll(call => call.Key));

            PlasticGuiConfig.InitAsDefaultInMemory();
        }

        ChangesetInfo BuildShelve(long shelveId)
        {
            ChangesetInfo result = new ChangesetInfo();
            result.ChangesetId = shelveId;
            result.RepId = Plastic.API.GetRepositoryInfo(mRepSpec).Id;
            return result;
        }
    }
}
