/*
 * Progress display contract for an update: show cancelable or non-cancelable progress, refresh it
 * with progress data, then end it.
 */
using Codice.Client.BaseCommands;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public interface IUpdateProgress
    {
        void ShowNoCancelableProgress();
        void ShowCancelableProgress();
        void RefreshProgress(UpdateProgress progress, UpdateProgressData updateProgressData);
        void EndProgress();
    }
}
