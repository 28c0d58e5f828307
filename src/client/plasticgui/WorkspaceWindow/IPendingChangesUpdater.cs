/*
 * Pending changes updater that reports whether it is running and updates with the current time.
 */
using System;

namespace PlasticGui.WorkspaceWindow
{
    public interface IPendingChangesUpdater
    {
        bool IsRunning();
        void Update(DateTime now);
    }
}
