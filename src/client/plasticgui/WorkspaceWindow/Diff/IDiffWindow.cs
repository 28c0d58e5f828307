/*
 * Diff window contract: register or drop a close callback, refresh with new parameters, and report
 * asynchronously whether unsaved changes exist.
 */
using System;
using System.Threading.Tasks;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public interface IDiffWindow
    {
        void RegisterCloseEvent(Action<IRegisterDiffWindows, IDiffWindow> windowClosed);

        void UnregisterCloseEvent();

        void Update(DiffWindowParameters parameters);

        Task<bool> HasUnsavedChanges();
    }
}
