/*
 * Exercises the detection, display and processing of incoming changes for Gluon and Plastic
 * workspaces on a TestWorkspace. Most tests check in files, then rewind the workspace's loaded
 * changeset to an earlier one with WorkspaceContent.SetLoadedChangeset and rewrite files to their
 * old content. The newer checkin then shows as incoming, and any further local edit as a conflict.
 * The pollers report through Notification and PlasticNotification, which keep only the last Show
 * or Hide. The view logic and update tests record view calls and then check file contents, pending
 * changes and the loaded changeset.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.WorkspaceServer;
using Codice.Client.GameUI.Update;
using Codice.CM.Common.Update.Partial;
using PlasticGui.Gluon.WorkspaceWindow;
using PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Tests in the ConfigFolder collection share the user configuration folder, so xUnit runs them
    /// one at a time.
    /// </summary>
    [Collection("ConfigFolder")]
    public class IncomingChangesTests : IDisposable
    {
        public IncomingChangesTests()
        {
            mWk = new TestWorkspace();
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void GluonPollingNotifiesNewerChangesAndConflicts()
        {
            // CheckinFiles takes "path=content" pairs and returns the new changeset id, which is
            // kept so the workspace can be rewound to it.
            long first = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            Notification notification = new Notification();

            IncomingChangesUpdater updater = NewUpdater(notification);
            // No notification is expected before a poll has seen newer changes.
            Assert.Null(notification.Severity);

            mWk.CheckinFiles("a.txt=alpha 2");
            // After rewinding the loaded changeset, a.txt is written back to its first content, so
            // the newer checkin is incoming with no local edit and the poll reports Info.
            WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "alpha");
            updater.Update(DateTime.Now);
            Assert.Equal(CheckIncomingChanges.Severity.Info, notification.Severity);

            // A local edit to a file that also changed on the branch raises the report to Warning.
            mWk.Write("a.txt", "alpha changed here");
            updater.Update(DateTime.Now);
            Assert.Equal(CheckIncomingChanges.Severity.Warning, notification.Severity);

            // The test expects a second updater on the same workspace to report Warning from its
            // constructor alone, without any call to Update.
            Notification twinNotification = new Notification();
            new NewIncomingChangesUpdater(mWk.Info, null,
                Fake<CheckIncomingChanges.IAutoRefreshIncomingChangesView>.Create(),
                new CheckIncomingChanges.CalculateIncomingChanges(), twinNotification);
            Assert.Equal(CheckIncomingChanges.Severity.Warning, twinNotification.Severity);
        }

        [Fact]
        public void GluonPollingStopsForAWhileAfterAnError()
        {
            Notification notification = new Notification();
            IncomingChangesUpdater updater = NewUpdater(notification);

            mWk.CheckinFiles("a.txt=alpha");
            // The test expects no notification for the poll with the loaded changeset set to 42,
            // nor for the next poll at the current time after setting it to 0.
            WorkspaceContent.SetLoadedChangeset(mWk.Info, 42);
            updater.Update(DateTime.Now);
            Assert.Null(notification.Severity);

            WorkspaceContent.SetLoadedChangeset(mWk.Info, 0);
            updater.Update(DateTime.Now);
            Assert.Null(notification.Severity);

            // Update takes the poll time as an argument, so a time two minutes ahead is how the
            // test gets past the pause and sees Info.
            updater.Update(DateTime.Now.AddMinutes(2));
            Assert.Equal(CheckIncomingChanges.Severity.Info, notification.Severity);
        }

        [Fact]
        public void PlasticPollingShowsANewChangesetOfTheBranchAsIncomingChanges()
        {
            long first = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            PlasticNotification notification = new PlasticNotification();
            // The Plastic updater gets null for two collaborators; PlasticNotification joins
            // infoText, severity and action into one string that these assertions compare.
            PlasticGui.WorkspaceWindow.IncomingChangesUpdater updater = new PlasticGui.WorkspaceWindow.IncomingChangesUpdater(
                mWk.Info, null, null, new PlasticGui.WorkspaceWindow.CheckIncomingChanges.CalculateIncomingChanges(),
                notification);
            // Building the updater on a workspace with nothing incoming hides the notification.
            Assert.Equal("Hide", notification.Shown);

            mWk.CheckinFiles("a.txt=alpha 2");
            WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "alpha");
            updater.Update(DateTime.Now);
            PlasticNotification twinNotification = new PlasticNotification();
            new PlasticGui.WorkspaceWindow.NewIncomingChangesUpdater(mWk.Info, null,
                Fake<PlasticGui.WorkspaceWindow.CheckIncomingChanges.IAutoRefreshIncomingChangesView>.Create(),
                new PlasticGui.WorkspaceWindow.CheckIncomingChanges.CalculateIncomingChanges(), twinNotification);

            // The expected text is the localized singular message followed by the Severity and
            // Action enum names, which is how PlasticNotification.Show builds it.
            Assert.Equal(PlasticLocalization.GetString(
                PlasticLocalization.Name.IncomingChangesAvailableSingular) + " Info ShowIncomingChanges",
                notification.Shown);
            // The second updater, built after the poll, is expected to show the same text from its
            // constructor.
            Assert.Equal(notification.Shown, twinNotification.Shown);

            // A local edit of a.txt turns the message into the conflicts text with Warning, while
            // the action stays ShowIncomingChanges.
            mWk.Write("a.txt", "alpha changed here");
            updater.Update(DateTime.Now);
            Assert.Equal(PlasticLocalization.GetString(
                PlasticLocalization.Name.IncomingChangesConflictsSingular) + " Warning ShowIncomingChanges",
                notification.Shown);
        }

        [Fact]
        public void IncomingChangesTreeGroupsTheOutOfDateItemsByCategory()
        {
            // a.txt is restored to its old content and b.txt is edited locally, so a.txt is a
            // plain change, b.txt conflicts and c.txt is new.
            long first = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            mWk.CheckinFiles("a.txt=alpha 2", "b.txt=beta 2", "c.txt=gamma");
            WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "alpha");
            mWk.Write("b.txt", "beta changed here");

            OutOfDateItems items = GluonGui.WorkspaceWindow.Views.OutOfDateUpdater.CalculateOutOfDateItems(
                mWk.Info, new List<ErrorMessage>(), OutOfDateCalculator.Options.None);
            IncomingChangesTree tree = IncomingChangesTree.BuildIncomingChangeCategories(
                new CheckedStateManager(), items.GetOutOfDateItemsByMountList(StringComparer.Ordinal),
                items.GetFileConflicts());

            // The expected categories come in the order Conflicted, Changed, Added, and the
            // conflicted b.txt is listed again under Changed.
            Assert.Equal(
                new[] { "Conflicted /b.txt", "Changed /a.txt /b.txt", "Added /c.txt" },
                tree.GetNodes().ConvertAll(category => category.CategoryType + " " + string.Join(" ",
                    category.GetChanges().ConvertAll(change => change.GetPath()))));
        }

        [Fact]
        public void GluonUpdateReportListsTheOutOfDateItemsBySection()
        {
            long first = mWk.CheckinFiles("a.txt=alpha");
            mWk.CheckinFiles("a.txt=alpha 2", "c.txt=gamma");
            WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "alpha");

            OutOfDateItems items = GluonGui.WorkspaceWindow.Views.OutOfDateUpdater.CalculateOutOfDateItems(
                mWk.Info, new List<ErrorMessage>(), OutOfDateCalculator.Options.None);
            string report = GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.UpdateReportBuilder.BuildUpdateWorkspaceReport(
                items.GetOutOfDateItemsByMountList(StringComparer.Ordinal), mWk.Info.ClientPath);

            string nl = Environment.NewLine;
            // Each section is a localized heading with a colon, followed by one tab-indented full
            // path per line.
            Assert.Contains(PlasticLocalization.GetString(PlasticLocalization.Name.ReportChanged) + ":" +
                nl + "\t" + mWk.GetPath("a.txt") + nl, report);
            Assert.Contains(PlasticLocalization.GetString(PlasticLocalization.Name.ReportAdded) + ":" +
                nl + "\t" + mWk.GetPath("c.txt") + nl, report);

            // The Path column of an error shows the path relative to the workspace root, with a
            // leading slash.
            ErrorMessage error = new ErrorMessage();
            error.Path = mWk.GetPath("a.txt");
            Assert.Equal("/a.txt", GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Update.ErrorMessageInfoView
                .GetColumnText(mWk.Info, error, PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn)));
        }

        [Fact]
        public void GluonUpdateOfSelectedItemsLoadsThemOneByOne()
        {
            long first = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            long second = mWk.CheckinFiles("a.txt=alpha 2", "b.txt=beta 2");
            WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "alpha");
            mWk.Write("b.txt", "beta");
            PlasticGui.Gluon.IUpdateReport report = Fake<PlasticGui.Gluon.IUpdateReport>.Create();

            // Updating only a.txt brings its new content but leaves b.txt and the loaded changeset
            // at the first checkin; the update report is written through AppendReport.
            UpdateItems(report, mWk.GetPath("a.txt"));

            Assert.Equal("alpha 2", mWk.Read("a.txt"));
            Assert.Equal("beta", mWk.Read("b.txt"));
            Assert.Empty(GetChanges());
            Assert.Equal(first, mWk.Api.GetLoadedChangeset(mWk.Info));
            Assert.Contains("AppendReport", Fake<PlasticGui.Gluon.IUpdateReport>.Of(report).Calls);

            // Updating the workspace root brings the remaining file and moves the loaded changeset
            // to the second checkin. Neither update leaves any pending change.
            UpdateItems(report, mWk.Info.ClientPath);

            Assert.Equal("beta 2", mWk.Read("b.txt"));
            Assert.Empty(GetChanges());
            Assert.Equal(second, mWk.Api.GetLoadedChangeset(mWk.Info));
        }

        [Fact]
        public void GluonUpdateForcedOverwritesAChangedFileTheReportListed()
        {
            long first = mWk.CheckinFiles("a.txt=alpha");
            mWk.CheckinFiles("a.txt=alpha 2");
            WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "alpha here");
            ForcingReport report = new ForcingReport();

            // a.txt has both a local edit and a newer revision, so the update lists it as an
            // error. ForcingReport answers by forcing that path, which overwrites the local edit.
            UpdateItems(report, mWk.Info.ClientPath);

            Assert.Equal(new List<string> { mWk.GetPath("a.txt") }, report.Errors.ConvertAll(e => e.Path));
            Assert.Equal("alpha 2", mWk.Read("a.txt"));
            Assert.Empty(GetChanges());
        }

        /// <summary>
        /// Update report that keeps the error list and answers with Result true, every listed path
        /// marked for forcing and no unaffected errors.
        /// </summary>
        class ForcingReport : PlasticGui.Gluon.IUpdateReport
        {
            internal List<ErrorMessage> Errors;

            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateReportResult
                PlasticGui.Gluon.IUpdateReport.ShowUpdateReport(WorkspaceInfo wkInfo, List<ErrorMessage> errors)
            {
                Errors = errors;
                GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateReportResult result =
                    new GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateReportResult();
                result.Result = true;
                result.UpdateForcedPaths = errors.ConvertAll(e => e.Path);
                result.UnaffectedErrors = new List<ErrorMessage>();
                return result;
            }

            /// <summary>
            /// Text appended to the report is ignored.
            /// </summary>
            void PlasticGui.Gluon.IUpdateReport.AppendReport(string updateReport)
            {
            }
        }

        [Fact]
        public void GluonIncomingChangesViewShowsANewChangesetOfTheBranchAndProcessingItBringsTheFiles()
        {
            long first = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            long second = mWk.CheckinFiles("a.txt=alpha 2", "c.txt=gamma");
            WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "alpha");
            // c.txt was not part of the first checkin, so deleting it leaves the disk as it was at
            // that changeset.
            System.IO.File.Delete(mWk.GetPath("c.txt"));
            CallRecorder view;
            IncomingChangesViewLogic logic = NewViewLogic(out view);

            // Refresh is expected to hand the built tree to the view's UpdateData exactly once, as
            // its first argument.
            logic.Refresh();

            Assert.Equal(new[] { "Changed /a.txt", "Added /c.txt" }, Describe(
                (IncomingChangesTree)Assert.Single(view.CallsTo("UpdateData"))[0]));

            // Processing every checked change downloads them and moves the loaded changeset to the
            // second checkin.
            logic.ProcessMergesForItems(logic.GetCheckedChanges(), null, null, null, null);

            Assert.Equal("alpha 2", mWk.Read("a.txt"));
            Assert.Equal("gamma", mWk.Read("c.txt"));
            Assert.Equal(second, mWk.Api.GetLoadedChangeset(mWk.Info));
        }

        [Fact]
        public void AGluonFileChangedOnDiskAndOnTheBranchIsMergedWithBothChanges()
        {
            // Line one changes on the branch and line three on disk, so the edits do not overlap
            // and the merged file is expected to keep both.
            long first = mWk.CheckinFiles("a.txt=one\ntwo\nthree\n");
            mWk.CheckinFiles("a.txt=ONE\ntwo\nthree\n");
            WorkspaceContent.SetLoadedChangeset(mWk.Info, first);
            mWk.Write("a.txt", "one\ntwo\nTHREE\n");
            CallRecorder view;
            IncomingChangesViewLogic logic = NewViewLogic(out view);

            logic.Refresh();
            // Only the Conflicted entries among the checked changes are passed to the conflict
            // merge.
            List<IncomingChangeInfo> conflicts = logic.GetCheckedChanges().FindAll(
                change => change.CategoryType == IncomingChangeCategory.Type.Conflicted);
            logic.ProcessMergesForConflicts(Codice.Client.BaseCommands.Merge.MergeContributorType.TotalChanges,
                null, conflicts, null, null, null);

            Assert.Equal("/a.txt", Assert.Single(conflicts).GetPath());
            Assert.Equal("ONE\ntwo\nTHREE\n", mWk.Read("a.txt"));
        }

        [Fact]
        public void GluonIncomingChangesViewOfAWorkspaceOnTheHeadHasNothingToProcess()
        {
            // Without a rewind the workspace stays on the head, so the view should report nothing
            // to download and disable its process button.
            mWk.CheckinFiles("a.txt=alpha");
            CallRecorder view;
            IncomingChangesViewLogic logic = NewViewLogic(out view);

            logic.Refresh();

            Assert.Empty(logic.GetCheckedChanges());
            Assert.Single(view.CallsTo("DisableProcessMergesButton"));
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.MergeNothingToDownloadForIncomingView),
                Assert.Single(view.CallsTo("ShowMessage"))[0]);
        }

        /// <summary>
        /// Builds the Gluon view logic with a recorded view, recording message and progress
        /// objects, Fake update collaborators, and an error handler that rethrows so failures
        /// surface in the test.
        /// </summary>
        IncomingChangesViewLogic NewViewLogic(out CallRecorder view)
        {
            return new IncomingChangesViewLogic(mWk.Info, new GluonGui.ViewHost(),
                CallRecorder.Create<IncomingChangesViewLogic.IIncomingChangesView>(out view), new RecordingGuiMessage(),
                new RecordingProgressControls(), null, null, new Notification(),
                Fake<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IUpdateProgress>.Create(),
                Fake<PlasticGui.Gluon.IUpdateReport>.Create(),
                new IncomingChangesViewLogic.ApplyGluonWorkspaceLocalChanges(),
                new IncomingChangesViewLogic.OutOfDateItemsOperations(), new IncomingChangesViewLogic.GetWorkingBranch(),
                new IncomingChangesViewLogic.ResolveUserName(), new ResolveChangeset(), null, e => { throw e; });
        }

        /// <summary>
        /// Flattens the tree into one string per category: its type name, then the paths of its
        /// changes, all separated by spaces.
        /// </summary>
        static string[] Describe(IncomingChangesTree tree)
        {
            return tree.GetNodes().ConvertAll(category => category.CategoryType + " " + string.Join(" ",
                category.GetChanges().ConvertAll(change => change.GetPath()))).ToArray();
        }

        /// <summary>
        /// Runs the Gluon explorer update on a single path, with Fake progress and message objects,
        /// so only the report passed in sees the outcome.
        /// </summary>
        void UpdateItems(PlasticGui.Gluon.IUpdateReport report, string path)
        {
            new GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateOperation(
                mWk.Info, new GluonGui.ViewHost(), Fake<IProgressControls>.Create(),
                Fake<Codice.Client.Common.GuiMessage.IGuiMessage>.Create(),
                Fake<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IUpdateProgress>.Create(),
                report, null, null).Update(new List<string> { path }, false);
        }

        /// <summary>
        /// The tests use an empty result here to check that an update left no local changes behind.
        /// </summary>
        List<Codice.Client.BaseCommands.ChangeInfo> GetChanges()
        {
            return PlasticGui.WorkspaceWindow.PendingChanges.GetStatus.ForWorkspace(mWk.Info,
                PlasticGui.WorkspaceWindow.PendingChanges.GetStatus.DefaultOptions(),
                PlasticGui.WorkspaceWindow.PendingChanges.PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        /// <summary>
        /// The same Notification is passed twice, once for each of the two interfaces it
        /// implements.
        /// </summary>
        IncomingChangesUpdater NewUpdater(Notification notification)
        {
            return new IncomingChangesUpdater(mWk.Info, null, notification,
                new CheckIncomingChanges.CalculateIncomingChanges(), notification);
        }

        /// <summary>
        /// Keeps only the severity of the latest Show and clears it on Hide; IfVisible does
        /// nothing.
        /// </summary>
        class Notification :
            CheckIncomingChanges.IUpdateIncomingChanges,
            CheckIncomingChanges.IAutoRefreshIncomingChangesView
        {
            internal CheckIncomingChanges.Severity? Severity;

            void CheckIncomingChanges.IUpdateIncomingChanges.Show(
                WorkspaceInfo wkInfo, string infoText, string actionText, string tooltipText,
                CheckIncomingChanges.Severity severity)
            {
                Severity = severity;
            }

            void CheckIncomingChanges.IUpdateIncomingChanges.Hide(WorkspaceInfo wkInfo)
            {
                Severity = null;
            }

            void CheckIncomingChanges.IAutoRefreshIncomingChangesView.IfVisible(WorkspaceInfo wkInfo)
            {
            }
        }

        /// <summary>
        /// Keeps the latest Show as one "infoText severity action" string, or "Hide" after a Hide.
        /// </summary>
        class PlasticNotification : PlasticGui.WorkspaceWindow.CheckIncomingChanges.IUpdateIncomingChanges
        {
            internal string Shown;

            void PlasticGui.WorkspaceWindow.CheckIncomingChanges.IUpdateIncomingChanges.Show(
                WorkspaceInfo wkInfo, string infoText, string actionText, string tooltipText,
                PlasticGui.WorkspaceWindow.CheckIncomingChanges.Severity severity,
                PlasticGui.WorkspaceWindow.CheckIncomingChanges.Action action)
            {
                Shown = infoText + " " + severity + " " + action;
            }

            void PlasticGui.WorkspaceWindow.CheckIncomingChanges.IUpdateIncomingChanges.Hide(WorkspaceInfo wkInfo)
            {
                Shown = "Hide";
            }
        }

        readonly TestWorkspace mWk;
    }
}
