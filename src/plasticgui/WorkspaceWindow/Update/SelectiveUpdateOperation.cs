/*
 * Updates only the report lines the user checked, then merges the update's own report back into
 * the displayed list. Checked lines are split into directory and file paths and removed from the
 * list before the update starts. The update runs inside a modal waiter; afterwards progress is
 * hidden and either the exception is shown or the dialog reloads from the now-changed list.
 */
using Codice.Client.Commands;
using Codice.CM.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.Update
{
    public class SelectiveUpdateOperation
    {
        public static void SelectiveUpdate(
            WorkspaceInfo wkInfo,
            IList reportLines,
            List<ReportLine> checkedLines,
            UpdateFlags flags,
            IUpdateReportDialog updateReportDialog,
            IProgressControls progressControls)
        {
            // With nothing checked, an error is shown and the list and workspace stay untouched.
            if (checkedLines.Count == 0)
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(PlasticLocalization.Name.UpdateReportNoLinesSelected));
                return;
            }

            ArrayList dirs = new ArrayList();
            ArrayList files = new ArrayList();

            foreach (ReportLine line in checkedLines)
            {
                if (line.IsFile)
                    files.Add(line.ItemPath);
                else
                    dirs.Add(line.ItemPath);

                // Removal happens while building the path lists, before the update runs, so these
                // lines are gone even if the update later fails.
                reportLines.Remove(line);
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UpdatingSelectedItems));

            // DoSelectiveUpdate runs as the waiter's operation; the second delegate runs after it
            // and reads waiter.Exception to pick its outcome.
            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                 /*threadOperationDelegate*/ delegate
                 {
                     DoSelectiveUpdate(
                         wkInfo,
                         reportLines,
                         flags,
                         dirs,
                         files);
                     },
                 /*afterOperationDelegate*/ delegate
                 {
                     progressControls.HideProgress();

                     if (waiter.Exception != null)
                     {
                         ExceptionsHandler.DisplayException(waiter.Exception);
                     }
                     else
                     {
                         updateReportDialog.Reload();
                     }
                 });
        }

        static void DoSelectiveUpdate(
            WorkspaceInfo wkInfo,
            IList reportLines,
            UpdateFlags flags,
            IList dirs,
            IList files)
        {
            // The lines returned by the update describe its results and are merged into the
            // displayed list below.
            IList reportLinesController = Plastic.API.SelectiveUpdate(
                wkInfo, flags, dirs, files);

            ReportLine reportLineToRemove;
            foreach (ReportLine line in reportLinesController)
            {
                // A returned line replaces any listed line with the same path, which is removed
                // and the new one appended; for example, an old entry for a path moves to the end
                // with its new content.
                if (IsPathReported(reportLines, line.ItemPath, out reportLineToRemove))
                {
                    if (reportLineToRemove != null)
                    {
                        reportLines.Remove(reportLineToRemove);
                    }
                }
                reportLines.Add(line);
            }
        }

        /// <summary>
        /// Finds the first line whose path matches exactly with case-sensitive ordinal equality;
        /// match is null when none does.
        /// </summary>
        static bool IsPathReported(IList reportLines, string path, out ReportLine match)
        {
            foreach (ReportLine line in reportLines)
            {
                if (line.ItemPath == path)
                {
                    match = line;
                    return true;
                }
            }
            match = null;
            return false;
        }
    }
}
