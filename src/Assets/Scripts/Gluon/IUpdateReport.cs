/*
 * Declares showing an update report for a workspace and its errors, which returns an
 * UpdateReportResult, and appending report text.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;

namespace PlasticGui.Gluon
{
    public interface IUpdateReport
    {
        UpdateReportResult ShowUpdateReport(
            WorkspaceInfo wkInfo, List<ErrorMessage> errors);
        void AppendReport(string updateReport);
    }
}
