/*
 * Loads the users, groups or both for a dialog that selects a user or group. LoadSecurityMembers
 * shows progress and fetches members on a modal waiter. It reads them from the server directly,
 * or, when a project GUID is given, from the project's three role groups. In the completion
 * callback it appends the special everybody group and owner user as requested, then hands the list
 * to the dialog. A size-limit error from the server becomes an error message plus a request that
 * the dialog filter on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Security
{
    public static class SelectUserGroupDialogOperations
    {
        /// <summary>
        /// Implemented by the dialog: FillUsers receives the final list, and
        /// SetShouldFilterOnServer is called when the unfiltered list is too large.
        /// </summary>
        public interface ISelectUserGroupDialog
        {
            void FillUsers(List<SecurityMember> users);
            void SetShouldFilterOnServer();
        }

        public static void LoadSecurityMembers(
            string server,
            string projectGuid,
            EnumSecurityMembers enumSecurityMembers,
            string filter,
            bool bAddOwner,
            bool bFilterOnServer,
            IProgressControls progressControls,
            ISelectUserGroupDialog dialog)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingMembers));

            // Filled by the background action and read only in the completion callback.
            List<SecurityMember> securityMembers = new List<SecurityMember>();

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                () =>
                {
                    securityMembers.AddRange(
                        string.IsNullOrEmpty(projectGuid) ?
                        GetSecurityMembers(server, enumSecurityMembers, filter, bFilterOnServer) :
                        GetSecurityMembersFromProject(server, projectGuid, enumSecurityMembers));
                },
                () =>
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        // Other exceptions go to the general handler; only the size-limit case
                        // shows an inline message and switches the dialog to server filtering.
                        if (!IsSizeLimitException(waiter.Exception))
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                            return;
                        }

                        progressControls.ShowError(PlasticLocalization.GetString(
                                PlasticLocalization.Name.UserSizeLimitExceededErrorMessage));
                        dialog.SetShouldFilterOnServer();
                        return;
                    }

                    // The everybody group is added unless only users were requested; the owner is
                    // added only when users are included and bAddOwner is set. Both go after the
                    // fetched members.
                    if(enumSecurityMembers != EnumSecurityMembers.Users)
                        AddSpecialGroupAllUsers(securityMembers);

                    if (enumSecurityMembers != EnumSecurityMembers.Groups && bAddOwner)
                        AddSpecialUserOwner(securityMembers);

                    dialog.FillUsers(securityMembers);
                });
        }

        public static SecurityMember[] GetSecurityMembers(
            string server, 
            EnumSecurityMembers enumSecurityMembers, 
            string filter,
            bool bFilterOnServer)
        {
            // With server filtering off, the filter text is dropped and the full list is
            // requested.
            string filterText = bFilterOnServer ? filter : string.Empty;

            if (enumSecurityMembers == EnumSecurityMembers.Users)
                return Plastic.API.GetUsers(server, filterText);

            if (enumSecurityMembers == EnumSecurityMembers.Groups)
                return Plastic.API.GetGroups(server, filterText);

            return Plastic.API.GetSecurityMembers(server, filterText);
        }

        static SecurityMember[] GetSecurityMembersFromProject(
            string server, 
            string projectGuid, 
            EnumSecurityMembers enumSecurityMembers)
        {
            // Project membership is read from three groups named by the project GUID plus the
            // -admin, -rw and -ro suffixes; the filter arguments play no part on this path.
            SecurityMember[] projectAdmins = Plastic.API.GetGroupMembers(
                server, projectGuid + ADMIN_GROUP_NAME_SUFFIX, true);
            SecurityMember[] projectUsers = Plastic.API.GetGroupMembers(
                server, projectGuid + USERS_GROUP_NAME_SUFFIX, true);
            SecurityMember[] projectReadOnlyUsers = Plastic.API.GetGroupMembers(
                server, projectGuid + READONLY_USERS_GROUP_SUFFIX, true);

            // The three results are concatenated without removing duplicates, so a member of two
            // of these groups appears twice.
            var result = new List<SecurityMember>();

            result.AddRange(projectAdmins);
            result.AddRange(projectUsers);
            result.AddRange(projectReadOnlyUsers);

            if (enumSecurityMembers == EnumSecurityMembers.Users)
                return result.Where(securityMember => !securityMember.IsGroup).ToArray();

            if (enumSecurityMembers == EnumSecurityMembers.Groups)
                return result.Where(securityMember => securityMember.IsGroup).ToArray();

            return result.ToArray();
        }

        static bool IsSizeLimitException(Exception ex)
        {
            CmException cmEx = ex as CmException;
            if (cmEx == null)
                return false;

            // A size-limit error is recognized only by a CmException key message; any other
            // exception type never counts as one.
            return cmEx.KeyMessage == "SIZELIMIT_EXCEEDED";
        }

        static void AddSpecialGroupAllUsers(List<SecurityMember> result)
        {
            result.Add(new SecurityMember(SEIDConsts.EVERYBODY_SEID_NAME, true));
        }

        static void AddSpecialUserOwner(List<SecurityMember> result)
        {
            result.Add(new SecurityMember(SEIDConsts.OWNER_SEID_NAME, false));
        }

        const string ADMIN_GROUP_NAME_SUFFIX = "-admin";
        const string USERS_GROUP_NAME_SUFFIX = "-rw";
        const string READONLY_USERS_GROUP_SUFFIX = "-ro";
    }
}
