/*
 * Updater for incoming changes, driven by passing in the current time.
 */
using System;

namespace PlasticGui.WorkspaceWindow
{
    public interface IIncomingChangesUpdater
    {
        void Update(DateTime now);
    }
}
