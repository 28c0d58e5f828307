/*
 * Lets callers trigger an incoming changes check, passing the current time.
 */
using System;

namespace PlasticGui.WorkspaceWindow
{
    public interface INewIncomingChangesUpdater
    {
        void Update(DateTime now);
    }
}
