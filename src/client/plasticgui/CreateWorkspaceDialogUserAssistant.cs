/*
 * Proposes a workspace name and path for a create-workspace dialog without overwriting what the
 * user typed. Callers report repository or repository-and-branch changes, then read
 * GetProposedWorkspaceName and GetProposedWorkspacePath. The instance remembers the last name and
 * path it generated. A current value that is non-empty and differs from the remembered one counts
 * as a user edit and is kept; otherwise the new proposal replaces it. Proposals avoid clashes by
 * adding _2, _3 and so on, checked against the workspace list or existing directories.
 */
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui
{
    public class CreateWorkspaceDialogUserAssistant
    {
        /// <summary>
        /// ForWkPathAndName keeps a root for path proposals, while ForWkName stores null as the
        /// root.
        /// </summary>
        public static CreateWorkspaceDialogUserAssistant ForWkPathAndName(
            string defaultWorkspaceRoot, WorkspaceInfo[] wkList)
        {
            return new CreateWorkspaceDialogUserAssistant(
                defaultWorkspaceRoot, wkList);
        }

        public static CreateWorkspaceDialogUserAssistant ForWkName(
            WorkspaceInfo[] wkList)
        {
            return new CreateWorkspaceDialogUserAssistant(
                null, wkList);
        }

        public static string GetDefaultPath(string path)
        {
            // With no path given, the home directory is proposed.
            if (string.IsNullOrEmpty(path))
                return Platform.GetHomePath();

            string existingPath = path;

            // Walks up the parent chain until a directory exists. For example, '/home/u/new/ws'
            // returns '/home/u' when only that exists. If no ancestor exists, GetDirectoryName
            // eventually returns null, which is returned.
            do
            {
                if (Directory.Exists(existingPath))
                {
                    return existingPath;
                }

                existingPath = Path.GetDirectoryName(existingPath);

                if (existingPath == null)
                {
                    break;
                }

            } while (path != Path.GetDirectoryName(path));

            return existingPath;
        }

        public void RepositoryChanged(
            string repositoryNameOrSpec,
            string currentWorkspaceName,
            string currentWorkspacePath)
        {
            // A spec such as 'repo@server' is cut to 'repo' so the server part stays out of the
            // name and path.
            string repOnly = GetRepNameOnly(repositoryNameOrSpec);
            UpdateWorkspaceName(repOnly, currentWorkspaceName);
            UpdateWorkspacePath(repOnly, currentWorkspacePath, mDefaultWorkspaceRoot);
        }

        public void RepositoryAndBranchChanged(
            string repositoryName,
            string branchName,
            string currentWorkspaceName)
        {
            // UpdateWorkspaceName sanitizes the combined string again, so slashes in the branch
            // also become dashes. For example, 'game/sub' with branch 'main/task' gives
            // 'game-sub-main-task', plus a suffix if that name is taken.
            string proposedWkName =
                GetValidRepositoryName(repositoryName) + "-" + branchName;
            UpdateWorkspaceName(proposedWkName, currentWorkspaceName);
        }

        public static string GetNonExistingWkPathForName(
            string repositoryName,
            string defaultWorkspaceRoot)
        {
            string proposedWkName = GetValidRepositoryName(repositoryName);
            string proposedWkPath = Path.Combine(defaultWorkspaceRoot, proposedWkName);

            // Suffixes start at 2, so the candidates run 'repo', 'repo_2', 'repo_3' until no such
            // directory exists under the root.
            int counter = 2;
            while (Directory.Exists(proposedWkPath))
            {
                proposedWkPath = Path.Combine(defaultWorkspaceRoot,
                    proposedWkName + "_" + counter);
                counter++;
            }
            return proposedWkPath;
        }

        public static string GetNonExistingWkNameForName(
            string repositoryName,
            WorkspaceInfo[] workspaceList)
        {
            string proposedWkName = GetValidRepositoryName(repositoryName);
            return GetNonExistingWkNameForProposedName(
                proposedWkName, workspaceList);
        }

        static string GetNonExistingWkNameForProposedName(
            string proposedName, WorkspaceInfo[] workspaceList)
        {
            string wkName = proposedName;
            int counter = 2;
            while (WorkspaceExists(wkName, workspaceList))
            {
                wkName = proposedName + "_" + counter;
                counter++;
            }
            return wkName;
        }

        string GetRepNameOnly(string repspec)
        {
            if (string.IsNullOrEmpty(repspec))
                return repspec;

            int serverSepIndex = repspec.IndexOf("@");
            if (serverSepIndex < 0)
                return repspec;

            return repspec.Substring(0, serverSepIndex);
        }

        public string GetProposedWorkspaceName()
        {
            return mProposedWorkspaceName;
        }

        public string GetProposedWorkspacePath()
        {
            return mProposedWorkspacePath;
        }

        void UpdateWorkspaceName(
            string repositoryName,
            string currentWorkspaceName)
        {
            string proposedWkName =
                GetNonExistingWkNameForName(repositoryName, mWorkspaceList);

            // The new proposal is remembered even when the user's text is kept, so the next edit
            // check compares against the latest automatic value.
            if (IsWkNameEditedByUser(currentWorkspaceName))
                mProposedWorkspaceName = currentWorkspaceName;
            else
                mProposedWorkspaceName = proposedWkName;

            mLastAutoWkName = proposedWkName;
        }

        void UpdateWorkspacePath(
            string repositoryName,
            string currentWorkspacePath,
            string defaultWorkspaceRoot)
        {
            string proposedWkPath =
                GetNonExistingWkPathForName(repositoryName, defaultWorkspaceRoot);

            if (IsWkPathEditedByUser(currentWorkspacePath))
                mProposedWorkspacePath = currentWorkspacePath;
            else
                mProposedWorkspacePath = proposedWkPath;

            mLastAutoWkPath = proposedWkPath;
        }

        /// <summary>
        /// Empty text never counts as an edit, so clearing the field lets automatic proposals
        /// return.
        /// </summary>
        bool IsWkNameEditedByUser(string currentWorkspaceName)
        {
            return !string.IsNullOrEmpty(currentWorkspaceName) &&
                currentWorkspaceName != mLastAutoWkName;
        }

        bool IsWkPathEditedByUser(string currentWorkspacePath)
        {
            return !string.IsNullOrEmpty(currentWorkspacePath) &&
                currentWorkspacePath != mLastAutoWkPath;
        }

        static string GetValidRepositoryName(string newRepository)
        {
            // Slashes and pipes become dashes, so 'main/sub|x' gives 'main-sub-x'.
            string name = newRepository.Replace(SUBMODULE_SEPARATOR, SEPARATOR_CHARACTER);
            name = name.Replace(PIPE_CHARACTER, SEPARATOR_CHARACTER);
            return name;
        }

        static bool WorkspaceExists(string wkName, WorkspaceInfo[] workspaceList)
        {
            if (workspaceList == null)
                return false;

            // The match is exact and case-sensitive. A null list means no workspace exists.
            foreach (WorkspaceInfo pendingWkDetails in workspaceList)
                if (pendingWkDetails.Name.Equals(wkName))
                    return true;

            return false;
        }

        string mLastAutoWkName = string.Empty;
        string mLastAutoWkPath = string.Empty;
        string mProposedWorkspaceName = string.Empty;
        string mProposedWorkspacePath = string.Empty;

        WorkspaceInfo[] mWorkspaceList;

        const char SUBMODULE_SEPARATOR = '/';
        const char PIPE_CHARACTER = '|';
        const char SEPARATOR_CHARACTER = '-';

        string mDefaultWorkspaceRoot;

        CreateWorkspaceDialogUserAssistant(
            string defaultWorkspaceRoot,
            WorkspaceInfo[] wkList)
        {
            mDefaultWorkspaceRoot = defaultWorkspaceRoot;
            mWorkspaceList = wkList;
        }
    }
}
