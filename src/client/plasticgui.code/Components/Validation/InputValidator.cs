/*
 * Validates names, paths and specs typed into the GUI, through static methods that share no state.
 * The Check...Exists methods ask the server, the workspace list, the sync-view configuration or a
 * workspace's changelist store whether a name is already taken, and return true when it is, with a
 * localized message in errorMessage; CheckServerConnection instead returns true when the server
 * answers. The IsValid... methods return true when the input passes; most reject empty input
 * first, then apply the length caps below and ArgumentsCheck rules, whose thrown exceptions become
 * errorMessage. Every method leaves errorMessage null when it reports no problem.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Changelist;
using Codice.Client.Commands;
using Codice.Client.Commands.Xlinks;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.CM.WorkspaceServer.DataStore.ChangeList;

using PlasticGui.WorkspaceWindow.Home.Repositories;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using PlasticGui.WorkspaceWindow.Sync;

namespace PlasticGui
{
    public static class InputValidator
    {
        /// <summary>
        /// Only the name is filled in, so the server decides whether a label with that name exists
        /// in repSpec; true means the name is taken and the message carries both the name and the
        /// spec.
        /// </summary>
        public static bool CheckLabelExists(
            RepositorySpec repSpec, string labelName, out string errorMessage)
        {
            MarkerInfo markerInfo = new MarkerInfo();
            markerInfo.Name = labelName;

            bool bExists = Plastic.API.CheckLabelExists(repSpec, markerInfo);
            if (bExists)
            {
                errorMessage = string.Format(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.LabelNameAlreadyExists), labelName, repSpec);
                return true;
            }

            errorMessage = null;
            return false;
        }

        /// <summary>
        /// Returns true when the label name is free in every xlinked repository and false at the
        /// first problem. A null list means the workspace is not under an xlink and passes; an
        /// empty list also passes because the loop never runs.
        /// </summary>
        public static bool IsLabelValidInXlinkedRepositories(List<ClientXlink> xlinks,
            string labelName, out string errorMessage)
        {
            errorMessage = null;

            if (xlinks == null) //Not mounted in a top level repository.
                return true;

            foreach (ClientXlink xLink in xlinks)
            {
                // An unresolved xlink has no repository to query, so the name is rejected with a
                // message naming its changeset GUID and spec.
                if (xLink.IsUnresolved)
                {
                    errorMessage = string.Format(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.StatusUnderUnresolvedXlink),
                        xLink.ChangesetGuid,
                        xLink.RepSpec);
                    return false;
                }

                // CheckLabelExists returns true when the label already exists there, which makes
                // the name unusable; its message is left in errorMessage for the caller.
                bool isLabelNameValid = InputValidator.CheckLabelExists(
                    xLink.RepSpec, labelName, out errorMessage);

                if (isLabelNameValid)
                    return false; //errorMessage already set.
            }

            return true;
        }

        /// <summary>
        /// The parent branch id is sent along with the name to the server check, while the message
        /// mentions only the branch name.
        /// </summary>
        public static bool CheckBranchExists(
            RepositorySpec repSpec, long parentBranchId, string branchName, out string errorMessage)
        {
            BranchInfo branchInfo = new BranchInfo(branchName);
            branchInfo.ParentBranch = parentBranchId;

            bool bExists = Plastic.API.CheckBranchExists(repSpec, branchInfo);
            if (bExists)
            {
                errorMessage = string.Format(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.BranchNameAlreadyExists), branchName);
                return true;
            }

            errorMessage = null;
            return false;
        }

        public static bool CheckAttributeExists(
            RepositorySpec repSpec, string attributeName, out string errorMessage)
        {
            // The server gives -1 when no attribute has that name in the repository; any other id,
            // such as 12, means the name is taken.
            long attrId = Plastic.API.GetAttributeIdForRepository(repSpec, attributeName);
            if (attrId != -1)
            {
                string sMessage = 
                    PlasticLocalization.GetString(PlasticLocalization.Name.AttributeNameAlreadyExists);
                errorMessage = string.Format(sMessage, attributeName, repSpec.ToDisplayString());
                return true;
            }

            errorMessage = null;
            return false;
        }

        /// <summary>
        /// True when a repository called repName already exists on repServer.
        /// </summary>
        public static bool CheckRepositoryExists(string repServer, string repName, out string errorMessage)
        {
            bool bRepEmpty = Plastic.API.CheckRepositoryExists(repServer, repName);

            if (bRepEmpty)
            {
                errorMessage = string.Format(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.RepositoryNameAlreadyExists), repName);
                return true;
            }

            errorMessage = null;
            return false;
        }

        /// <summary>
        /// Unlike the other Check methods, true means the server answered. Any exception from the
        /// connection attempt is caught and its message returned, so callers only ever see a bool.
        /// </summary>
        public static bool CheckServerConnection(string repServer, out string errorMessage)
        {
            try
            {
                if (Plastic.API.CheckServerConnection(repServer))
                {
                    errorMessage = null;
                    return true;
                }
                errorMessage = PlasticLocalization.GetString(
                    PlasticLocalization.Name.RepositoryServerIsNotAvailable);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Compares the wanted name and path against every registered workspace and stops at the
        /// first conflict. A null or empty workspace list means no conflict. Within each entry the
        /// name is tested first, with an exact, case-sensitive string match.
        /// </summary>
        public static bool CheckWorkspaceExists(
            string wkName, string wkPath, out string errorMessage)
        {
            errorMessage = null;

            List<WorkspaceGuiEntry> wkEntries = Plastic.API.GetAllWorkspaces();
            if (wkEntries == null || wkEntries.Count == 0)
                return false;

            foreach (WorkspaceGuiEntry entry in wkEntries)
            {
                if (entry.Info.Name == wkName)
                {
                    errorMessage = string.Format(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.WorkspaceNameAlreadyExists), wkName);
                    return true;
                }

                // The path test runs only when a path was given, so a name-only check skips it for
                // every entry.
                if(string.IsNullOrEmpty(wkPath))
                    continue;

                // Path.GetFullPath turns a relative wkPath into an absolute one, based on the
                // process's current directory, before PathHelper.IsContainedOn compares it with
                // the entry's client path.
                if(PathHelper.IsContainedOn(Path.GetFullPath(wkPath), entry.Info.ClientPath))
                {
                    errorMessage = string.Format(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.WorkspacePathAlreadyUsed), wkPath);
                    return true;
                }
            }

            return false;
        }

        public static bool CheckSyncViewExists(string viewName, out string errorMessage)
        {
            errorMessage = null;

            // Sync views are read from the configuration on each call and compared by exact,
            // case-sensitive name.
            foreach (SyncView syncView in Plastic.ConfigAPI.ReadSyncViews())
            {
                if (syncView.Name == viewName)
                {
                    errorMessage = string.Format(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.SyncViewNameAlreadyExists), viewName);
                    return true;
                }
            }

            return false;
        }

        public static bool IsValidRepositoryName(string name, out string errorMessage)
        {
            // Supplies the default message used when the name is empty.
            return IsValidRepositoryName(name, PlasticLocalization.GetString(
                PlasticLocalization.Name.EnterRepository), out errorMessage);
        }

        /// <summary>
        /// The caller's message is used only for empty input. The size check runs before the naming
        /// rules, so a 101-character name fails on length whatever its characters.
        /// </summary>
        public static bool IsValidRepositoryName(
            string name, string emptyNameErrorMessage, out string errorMessage)
        {
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = emptyNameErrorMessage;
                return false;
            }

            try
            {
                ArgumentsCheck.CheckFieldSize(name, LocalizedField.GetRepNameField(), RepNameMaxChars);
                ArgumentsCheck.CheckRepositoryName(name, LocalizedField.GetRepNameField());
            }
            catch(Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// An empty spec gets the same message as an empty repository name.
        /// </summary>
        public static bool IsValidRepSpec(string repSpec, out string errorMessage)
        {
            if (string.IsNullOrEmpty(repSpec))
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.EnterRepository);
                return false;
            }

            try
            {
                // The 100-character cap applies only to the part before the first '@': for
                // "rep@srv" only "rep" is measured. A spec with no '@' is measured whole.
                // CheckRepSpec then checks the full spec.
                string repName = repSpec.Split(SEPARATOR)[0];

                ArgumentsCheck.CheckFieldSize(repName, LocalizedField.GetRepNameField(), RepNameMaxChars);
                ArgumentsCheck.CheckRepSpec(repSpec, LocalizedField.GetRepSpecField());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Labels have their own naming rule, CheckLabelName, applied after the 100-character cap.
        /// </summary>
        public static bool IsValidLabelName(string name, out string errorMessage)
        {
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.LabelNameEmpty);
                return false;
            }

            try
            {
                ArgumentsCheck.CheckFieldSize(name, LocalizedField.GetMkNameField(), LabelNameMaxChars);
                ArgumentsCheck.CheckLabelName(name, LocalizedField.GetMkNameField());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Branch names are capped at 100 characters and then checked with the general object-name
        /// rule.
        /// </summary>
        public static bool IsValidBranchName(string name, out string errorMessage)
        {
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.BranchNameEmpty);
                return false;
            }

            try
            {
                ArgumentsCheck.CheckFieldSize(name, LocalizedField.GetBrNameField(), BranchNameMaxChars);
                ArgumentsCheck.CheckObjectName(name, LocalizedField.GetBrNameField());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Only emptiness is checked, and the message refers to reading the organization from
        /// credentials.
        /// </summary>
        public static bool IsValidOrganizationName(string name, out string errorMessage)
        {
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = PlasticLocalization.GetString(
                    PlasticLocalization.Name.CouldNotGetOrganizationNameFromCredentials);
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Same steps as workspace names: empty check, 100-character cap, then the object-name
        /// rule.
        /// </summary>
        public static bool IsValidAttributeName(string name, out string errorMessage)
        {
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.AttributeNameEmpty);
                return false;
            }

            try
            {
                ArgumentsCheck.CheckFieldSize(name, LocalizedField.GetWkNameField(), AttributeNameMaxChars);
                ArgumentsCheck.CheckObjectName(name, LocalizedField.GetWkNameField());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            errorMessage = null;
            return true;
        }

        public static bool IsValidWorkspaceName(string name, out string errorMessage)
        {
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.WorkspaceNameEmpty);
                return false;
            }

            try
            {
                ArgumentsCheck.CheckFieldSize(name, LocalizedField.GetWkNameField(), WorkspaceNameMaxChars);
                ArgumentsCheck.CheckObjectName(name, LocalizedField.GetWkNameField());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Cheap checks come first: empty, then characters from Path.GetInvalidPathChars, so the
        /// file-system probe below never sees such a path. The 1000-character cap is checked last,
        /// after the disk has been touched.
        /// </summary>
        public static bool IsValidWorkspacePath(string path, out string errorMessage)
        {
            if (string.IsNullOrEmpty(path))
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.WorkspacePathEmpty);
                return false;
            }

            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.InvalidCharsInPath);
                return false;
            }

            // This probe may create and delete a directory on disk; see IsAuthorizedWorkspacePath.
            if (!IsAuthorizedWorkspacePath(path))
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.WorkspacePathUnauthorizedAccess);
                return false;
            }

            try
            {
                ArgumentsCheck.CheckFieldSize(path, LocalizedField.GetWkPathField(), WorkspacePathMaxChars);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            errorMessage = null;
            return true;
        }

        public static bool IsValidComment(string comment, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Empty names are rejected, then any reserved changelist name is rejected using a
        /// case-insensitive, invariant-culture comparison, so a name that differs from a reserved
        /// one only in letter case is also refused.
        /// </summary>
        public static bool IsValidChangelistName(string changelistName, out string errorMessage)
        {
            if (string.IsNullOrEmpty(changelistName))
            {
                errorMessage = PlasticLocalization.GetString(
                    PlasticLocalization.Name.ChangelistNameEmpty);
                return false;
            }

            foreach (string reservedName in ChangeListConstants.ReservedNames)
            {
                if (reservedName.Equals(changelistName, StringComparison.InvariantCultureIgnoreCase))
                {
                    errorMessage = ClientCommonLocalization.GetString(
                        ClientCommonLocalization.Name.ChangelistNameIsReserved, changelistName);
                    return false;
                }
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Loads the workspace's changelist storage and looks the name up; a non-null result means
        /// the name is taken.
        /// </summary>
        public static bool CheckChangelistExists(WorkspaceInfo wkInfo,
            string changelistName, out string errorMessage)
        {
            ChangeListStorage changelistStorage =
                ChangeListStorage.CreateFromWorkspace(wkInfo);

            if (changelistStorage.LoadChangeListFromName(changelistName, false) != null)
            {
                errorMessage = ClientCommonLocalization.GetString(
                    ClientCommonLocalization.Name.ChangelistNameAlreadyExists, changelistName);
                return true;
            }

            errorMessage = null;
            return false;
        }

        /// <summary>
        /// Network share paths are accepted without probing. Otherwise the walk starts at the
        /// path's parent and climbs until it reaches a directory that exists. For example, if only
        /// C:\work exists and the path is C:\work\new\wk, C:\work\new is skipped and C:\work is
        /// probed for write access.
        /// </summary>
        static bool IsAuthorizedWorkspacePath(string path)
        {
            if (PlasticNetworkShare.IsNetworkSharePath(path))
                return true;

            DirectoryInfo parent;

            do
            {
                parent = Directory.GetParent(path);

                // The walk went past the root without finding any existing directory, so the path
                // counts as unauthorized.
                if (parent == null)
                    return false;

                path = parent.FullName;
            } while (!Directory.Exists(path));

            return IsWritableDirectory(parent.FullName);
        }

        /// <summary>
        /// Proves write access by creating a GUID-named subdirectory and deleting it again. Only
        /// UnauthorizedAccessException becomes false; other I/O exceptions propagate to the caller
        /// of IsValidWorkspacePath, which does not catch them.
        /// </summary>
        static bool IsWritableDirectory(string fullName)
        {
            try
            {
                string randomDirName = Path.Combine(fullName, Guid.NewGuid().ToString());

                Directory.CreateDirectory(randomDirName);

                Directory.Delete(randomDirName);

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Splits a repository spec in IsValidRepSpec; being internal, it is also visible to other
        /// types in the assembly.
        /// </summary>
        internal const char SEPARATOR = '@';

        /// <summary>
        /// Caps passed to ArgumentsCheck.CheckFieldSize: 100 characters for each name, 1000 for a
        /// workspace path.
        /// </summary>
        const int RepNameMaxChars = 100;
        const int LabelNameMaxChars = 100;
        const int BranchNameMaxChars = 100;
        const int AttributeNameMaxChars = 100;
        const int WorkspaceNameMaxChars = 100;
        const int WorkspacePathMaxChars = 1000;
    }
}
