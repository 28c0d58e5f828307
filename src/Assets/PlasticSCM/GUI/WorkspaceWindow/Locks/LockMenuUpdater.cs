/*
 * Works out which lock menu entries apply to a selection: None for no selection, Remove for any
 * selection, and Release as well when at least one lock is Granted. For example, Locked plus
 * Granted gives Remove | Release.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Locks
{
    public static class LockMenuUpdater
    {
        public static LockMenuOperations GetAvailableMenuOperations(
            List<LockInfo.LockStatus> selectedLocksStatus)
        {
            if (selectedLocksStatus == null || selectedLocksStatus.Count == 0)
                return LockMenuOperations.None;

            LockMenuOperations result = LockMenuOperations.Remove;

            if (selectedLocksStatus.Any(status => status == LockInfo.LockStatus.Granted))
            {
                result |= LockMenuOperations.Release;
            }

            return result;
        }
    }
}
