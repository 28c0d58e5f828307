/*
 * Turns a typed user or group name into a SEID for a dialog. The everybody and owner names are
 * resolved locally and close the dialog at once. Other names are looked up on the server on a
 * modal waiter. The completion callback closes the dialog on success, or shows an error for a
 * failure or an unknown name. The resulting SEID is written into the shared UserGroupData.
 */
using System;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Security
{
    public static class ValidateUserGroup
    {
        public static void Async(
            string server,
            string userName,
            UserGroupData data,
            IProgressControls progressControls,
            IPlasticDialogCloser dialogCloser)
        {
            if (string.IsNullOrEmpty(userName))
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.NoUserSelectedErrorMessage));
                return;
            }

            // The out argument writes data.User directly, so for a name that is not special it is
            // set to null before the server lookup starts.
            if (TryGetLocalSeid(userName, out data.User))
            {
                dialogCloser.CloseDialog();
                return;
            }

            CmCallContext context = CmCallContext.Current.Get();
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Validating));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                () =>
                {
                    data.User = GetSeidFromName(server, userName);
                },
                () =>
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A null SEID means the server knows no member by that name; the dialog stays
                    // open with an error naming it.
                    if (data.User == null)
                    {
                        progressControls.ShowError(
                            PlasticLocalization.GetString(
                                PlasticLocalization.Name.UserNotFoundErrorMessage, userName));
                        return;
                    }

                    dialogCloser.CloseDialog();
                });
        }

        public static SEID GetSeidFromName(string server, string name)
        {
            SEID seid;

            if (TryGetLocalSeid(name, out seid))
                return seid;

            return GetServerSeid(server, name);
        }

        public static bool TryGetLocalSeid(string name, out SEID seid)
        {
            // Uses string CompareTo, a culture-sensitive comparison, so only names equal to the
            // special names under that comparison match.
            if (name.CompareTo(SEIDConsts.EVERYBODY_SEID_NAME) == 0)
            {
                seid = SEIDConsts.EVERYBODY_SEID;
                return true;
            }

            if (name.CompareTo(SEIDConsts.OWNER_SEID_NAME) == 0)
            {
                seid = SEIDConsts.OWNER_SEID;
                return true;
            }

            seid = null;
            return false;
        }

        static SEID GetServerSeid(string server, string name)
        {
            // A name unknown to the server yields null. Otherwise the SEID is fetched using the
            // member's name and group flag as the server returned them.
            SecurityMember user = Plastic.API.GetSecurityMemberFromName(server, name);

            if (user == null)
                return null;

            return Plastic.API.GetSeidFromName(server, user.Name, user.IsGroup);
        }
    }
}
