/*
 * Shelved changes updater driven by the current time, which can be enabled or disabled.
 */
using System;

namespace PlasticGui.WorkspaceWindow
{
    public interface IShelvedChangesUpdater
    {
        void Update(DateTime now);
        void Enable();
        void Disable();
    }
}
