/*
 * Carries the user's answer from the update report dialog: whether they confirmed, which paths to
 * force-update, and which errors cannot be forced.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class UpdateReportResult
    {
        public bool Result;
        public List<string> UpdateForcedPaths;
        public List<ErrorMessage> UnaffectedErrors;

        /// <summary>
        /// True only when the user confirmed and at least one list has entries; for example, Result
        /// true with no paths but two unaffected errors still returns true.
        /// </summary>
        public bool IsUpdateForcedRequested()
        {
            return Result && UpdateForcedPaths.Count + UnaffectedErrors.Count > 0;
        }
    }
}
