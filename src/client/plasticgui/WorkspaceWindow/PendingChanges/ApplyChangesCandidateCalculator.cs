/*
 * Picks the local changes that are not already selected, as the pool in which dependencies of a
 * selection are searched. For example, local changes A, B and C with B selected yield A and C, in
 * allChanges order.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    internal static class ApplyChangesCandidateCalculator
    {
        internal static List<ChangeInfo> GetDependenciesCandidates(
            List<ChangeInfo> selectedChanges,
            List<ChangeInfo> allChanges)
        {
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (ChangeInfo c in allChanges)
            {
                if (ChangeInfoType.IsLocalChange(c) && !selectedChanges.Contains(c))
                    result.Add(c);
            }

            return result;
        }
    }
}
