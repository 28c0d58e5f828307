/*
 * Keeps a static map from each workspace window to the diff windows registered under it.
 * Registering a window adds it to its list and hooks WindowClosed as its close callback. Closing
 * removes the window and unhooks the callback. ShowDiffs and HasUnsavedChanges act only when
 * exactly one diff window is listed. With none or several, they do nothing or return false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class DynamicDiffWindowHandler
    {
        public static void RegisterDiffWindow(
            IRegisterDiffWindows window,
            IDiffWindow diffWindow)
        {
            AddDiffWindow(window, diffWindow);

            // The callback is WindowClosed, which undoes this registration.
            diffWindow.RegisterCloseEvent(WindowClosed);
        }

        public static void WindowClosed(
            IRegisterDiffWindows wkWindow,
            IDiffWindow diffWindow)
        {
            RemoveDiffWindow(wkWindow, diffWindow);

            diffWindow.UnregisterCloseEvent();
        }

        public static void ShowDiffs(DiffWindowParameters parameters)
        {
            List<IDiffWindow> diffWindows = GetDiffWindows(
                parameters.RegisterDiffWindows);

            // The list is null if nothing was ever registered. A count of 0 means the windows were
            // closed. A count of 2 or more means it is unclear which window to update, so the call
            // returns without updating.
            if (diffWindows == null || diffWindows.Count != 1)
                return;

            diffWindows[0].Update(parameters);        
        }

        public static async Task<bool> HasUnsavedChanges(
            IRegisterDiffWindows workspaceWindow)
        {
            List<IDiffWindow> diffWindows = GetDiffWindows(workspaceWindow);

            if (diffWindows == null || diffWindows.Count != 1)
                return false;

            return await diffWindows[0].HasUnsavedChanges();
        }

        static void AddDiffWindow(IRegisterDiffWindows wkWindow, IDiffWindow diffWindow)
        {
            List<IDiffWindow> diffWindows = GetDiffWindows(wkWindow);

            // The first registration for a workspace window creates and stores its list.
            if (diffWindows == null)
            {
                diffWindows = new List<IDiffWindow>();
                mDiffWindows.Add(wkWindow, diffWindows);
            }

            diffWindows.Add(diffWindow);
        }

        static void RemoveDiffWindow(IRegisterDiffWindows wkWindow, IDiffWindow diffWindow)
        {
            List<IDiffWindow> diffWindows = GetDiffWindows(wkWindow);

            if (diffWindows == null)
                return;

            // Emptied lists stay in the map, so later lookups return an empty list rather than
            // null.
            diffWindows.Remove(diffWindow);
        }

        static List<IDiffWindow> GetDiffWindows(IRegisterDiffWindows wkWindow)
        {
            List<IDiffWindow> diffWindows;

            // A workspace window that is not in the map yields null, and every caller checks for
            // it.
            if (!mDiffWindows.TryGetValue(wkWindow, out diffWindows))
                return null;

            return diffWindows;
        }

        /// <summary>
        /// The map is keyed by workspace window and shared by all calls.
        /// </summary>
        static Dictionary<IRegisterDiffWindows, List<IDiffWindow>> mDiffWindows =
            new Dictionary<IRegisterDiffWindows, List<IDiffWindow>>();
    }
}
