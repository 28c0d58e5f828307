/*
 * Lists the changelist names that changes could be moved to: every user-defined changelist of the
 * workspace plus "Default", minus those named in the involved list. A null involved list filters
 * nothing out. Names match case-sensitively, so with user lists A and B and involved list A, the
 * result is B and Default.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands.Changelist;
using Codice.Client.Commands;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges.Changelists
{
    public static class GetTargetChangelists
    {
        public static List<string> ForInvolvedChangelists(
            WorkspaceInfo wkInfo,
            List<ChangeListInfo> involvedChangelists)
        {
            List<string> changelists = new List<string>();

            List<string> existingChangelists = new ChangelistManagementCmdImpl(
                null).GetUserDefinedChangeLists(wkInfo);

            existingChangelists.Add("Default");

            foreach (string changelist in existingChangelists)
            {
                if (involvedChangelists != null
                    && InvolvedEquals(involvedChangelists, changelist))
                    continue;

                changelists.Add(changelist);
            }

            return changelists;
        }

        static bool InvolvedEquals(List<ChangeListInfo> involvedChangelists, string changelistName)
        {
            foreach (ChangeListInfo involvedChangelist in involvedChangelists)
            {
                if (involvedChangelist.Name.Equals(changelistName))
                    return true;
            }
            return false;
        }
    }
}
