/*
 * Bundles what a diff window needs: the workspace and repository, the updaters and window it works
 * with, the source and optional destination objects, and the title and comment text.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class DiffWindowParameters
    {
        /// <summary>
        /// Internal, so instances are created inside this assembly, as DiffWindowParametersBuilder
        /// does. Values are stored as passed, without checks.
        /// </summary>
        internal DiffWindowParameters(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            IRegisterDiffWindows registerDiffWindows,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceWindow workspaceWindow,
            RepObjectInfo source,
            RepObjectInfo destination,
            string title,
            string comment)
        {
            WkInfo = wkInfo;
            RepSpec = repSpec;
            RegisterDiffWindows = registerDiffWindows;
            PendingChangesUpdater = pendingChangesUpdater;
            IncomingChangesUpdater = incomingChangesUpdater;
            ShelvedChangesUpdater = shelvedChangesUpdater;
            WorkspaceWindow = workspaceWindow;
            Source = source;
            Destination = destination;
            Title = title;
            Comment = comment;
        }

        public WorkspaceInfo WkInfo;
        public RepositorySpec RepSpec;
        public IRegisterDiffWindows RegisterDiffWindows;
        public IPendingChangesUpdater PendingChangesUpdater;
        public IIncomingChangesUpdater IncomingChangesUpdater;
        public IShelvedChangesUpdater ShelvedChangesUpdater;
        public IWorkspaceWindow WorkspaceWindow;
        public RepObjectInfo Source;
        /// <summary>
        /// Null when the window shows a single object, as in the branch, changeset and shelve
        /// builders.
        /// </summary>
        public RepObjectInfo Destination;
        public string Title;
        public string Comment;
    }
}
