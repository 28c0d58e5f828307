/*
 * Supplies the cell text for update error messages. The path column shows the message path,
 * converted with WorkspacePath.ClientToCM against the workspace client path; null messages and
 * other columns give empty text.
 */
using PlasticGui;
using Codice.CM.Common;
using Codice.Client.Common;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Update
{
    public static class ErrorMessageInfoView
    {
        public static string GetColumnText(
            WorkspaceInfo wkInfo,
            ErrorMessage message,
            string columnName)
        {
            if (message == null)
                return string.Empty;

            if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn))
                return GetPathText(wkInfo, message);

            return string.Empty;
        }

        /// <summary>
        /// Without workspace info, the path is returned as stored in the message.
        /// </summary>
        static string GetPathText(WorkspaceInfo wkInfo, ErrorMessage message)
        {
            if (wkInfo == null)
                return message.Path;

            return WorkspacePath.ClientToCM(message.Path, wkInfo.ClientPath);
        }
    }
}
