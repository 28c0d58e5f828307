/*
 * Tests workspace updates using two workspaces on one repository. Files are checked in through a
 * TestWorkspace, and a second workspace 'other' is then updated with UpdateWorkspaceOperation. The
 * nested UpdateReport gathers the report lines of each update, and OtherPath and ReadOther read
 * files back from the second workspace. One test follows a reported line into a selective update,
 * and another checks the progress text built from an UpdateOperationStatus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Update;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Grouped in 'ConfigFolder', so xUnit does not run these at the same time as the other tests
    /// of that collection.
    /// </summary>
    [Collection("ConfigFolder")]
    public class UpdateWorkspaceTests : IDisposable
    {
        public UpdateWorkspaceTests()
        {
            // Changes are checked in through mWk and brought down into mOther, so each update has
            // real work to do.
            mWk = new TestWorkspace();
            mOther = mWk.CreateOtherWorkspace("other");
        }

        public void Dispose()
        {
            // Disposing the test workspace is the only cleanup done here.
            mWk.Dispose();
        }

        [Fact]
        public void UpdateWritesTheBranchHeadAndReportsFilesChangedOnDisk()
        {
            // Each argument pairs a file name with its content as name=content.
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            Update(UpdateWorkspaceOperation.UpdateType.Normal);
            Assert.Equal("alpha", ReadOther("a.txt"));
            Assert.Equal("beta", ReadOther("b.txt"));

            mWk.CheckinFiles("a.txt=alpha 2", "b.txt=beta 2", "c.txt=gamma");
            // Changing b.txt locally before updating makes the update meet a file modified on
            // disk.
            File.WriteAllText(OtherPath("b.txt"), "beta changed here");

            // UpdateToLatest brings the new a.txt and c.txt, keeps the local text of b.txt and
            // reports that file as the only line.
            IList reportLines = Update(UpdateWorkspaceOperation.UpdateType.UpdateToLatest);

            Assert.Equal("alpha 2", ReadOther("a.txt"));
            Assert.Equal("gamma", ReadOther("c.txt"));
            Assert.Equal("beta changed here", ReadOther("b.txt"));
            ReportLine line = (ReportLine)Assert.Single(reportLines);
            Assert.Equal(OtherPath("b.txt"), line.ItemPath);
        }

        [Fact]
        public void SelectiveUpdateOverwritesTheReportedFiles()
        {
            mWk.CheckinFiles("a.txt=alpha");
            Update(UpdateWorkspaceOperation.UpdateType.Normal);
            mWk.CheckinFiles("a.txt=alpha 2");
            File.WriteAllText(OtherPath("a.txt"), "local");

            // A Normal update likewise keeps the locally changed a.txt and reports it; the Path
            // column shows it relative to the workspace root as 'a.txt'.
            IList reportLines = Update(UpdateWorkspaceOperation.UpdateType.Normal);
            ReportLine line = (ReportLine)Assert.Single(reportLines);
            Assert.Equal("a.txt", ReportLineInfoView.GetColumnText(mOther, line,
                PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn)));

            IUpdateReportDialog dialog = Fake<IUpdateReportDialog>.Create();
            // Updating the selected line overwrites the local copy with 'alpha 2', removes the
            // line from reportLines and makes the dialog reload, as its recorded 'Reload' call
            // shows.
            SelectiveUpdateOperation.SelectiveUpdate(mOther, reportLines, new List<ReportLine> { line },
                UpdateFlags.None, dialog, Fake<IProgressControls>.Create());

            Assert.Equal("alpha 2", ReadOther("a.txt"));
            Assert.Empty(reportLines);
            Assert.Contains("Reload", Fake<IUpdateReportDialog>.Of(dialog).Calls);
        }

        [Fact]
        public void ProgressTellsTheTransferredSizes()
        {
            // While IsCalculating is set, the calculating text comes back as given.
            UpdateOperationStatus status = new UpdateOperationStatus();
            status.IsCalculating = true;
            BuildProgressSpeedAndRemainingTime.ProgressData progress =
                new BuildProgressSpeedAndRemainingTime.ProgressData();

            Assert.Equal("calculating", UpdateProgressRender.GetProgressString(
                status, progress, DateTime.Now, 0.05, "calculating", "updating", "{0} of {1}", "{0} of {1} ({2}/{3})", "{0}"));

            // With calculation off, the four-slot format is filled: 2048 of 4096 bytes gives '2 KB
            // of 4 KB', and 1 of 2 files gives '(1/2)'.
            status.IsCalculating = false;
            status.TotalFiles = 2;
            status.UpdatedFiles = 1;
            status.TotalSize = 4096;
            status.UpdatedSize = 2048;
            Assert.Equal("2 KB of 4 KB (1/2)", UpdateProgressRender.GetProgressString(
                status, progress, DateTime.Now, 0.05, "calculating", "updating", "{0} of {1}", "{0} of {1} ({2}/{3})", "{0}"));
            // The workspace root and its separator are stripped: '/tmp/wk/ws/file.txt' becomes
            // 'ws/file.txt'.
            Assert.Equal("ws/file.txt", UpdateProgressRender.FixNotificationPath("/tmp/wk", "/tmp/wk/ws/file.txt"));
        }

        /// <summary>
        /// Runs an update of mOther of the given type and collects report lines into a fresh list,
        /// which stays empty if nothing was shown. The last Run argument is the success callback,
        /// and the assertion fails the test if it never ran.
        /// </summary>
        IList Update(UpdateWorkspaceOperation.UpdateType updateType)
        {
            IUpdateReport report = Fake<IUpdateReport>.Create();
            IList result = new ArrayList();
            bool succeeded = false;

            new UpdateWorkspaceOperation(mOther, Fake<IWorkspaceWindow>.Create(), Fake<IViewSwitcher>.Create(),
                Fake<IMergeViewLauncher>.Create(), new UpdateReport(result), null, null, null, null)
                .Run(updateType, null, () => succeeded = true);

            Assert.True(succeeded);
            return result;
        }

        string OtherPath(string relativePath)
        {
            return Path.Combine(mOther.ClientPath, relativePath);
        }

        string ReadOther(string relativePath)
        {
            return File.ReadAllText(OtherPath(relativePath));
        }

        /// <summary>
        /// Appends every line the operation shows to the caller's list, so Update can return them.
        /// </summary>
        class UpdateReport : IUpdateReport
        {
            internal UpdateReport(IList lines)
            {
                mLines = lines;
            }

            void IUpdateReport.Show(WorkspaceInfo wkInfo, IList reportLines)
            {
                foreach (object line in reportLines)
                    mLines.Add(line);
            }

            readonly IList mLines;
        }

        readonly TestWorkspace mWk;
        readonly WorkspaceInfo mOther;
    }
}
