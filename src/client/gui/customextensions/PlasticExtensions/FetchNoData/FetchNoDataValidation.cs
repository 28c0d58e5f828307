/*
 * Checks, before a dialog closes, that the current user may fetch without data. When the option is
 * off, the dialog closes at once. Otherwise the permission check runs on a modal waiter, and its
 * completion callback either closes the dialog or shows an error in the progress controls.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Replication
{
    public static class FetchNoDataValidation
    {
        public static void AsyncValidate(
            string server, 
            bool mFetchNoData, 
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            if (!mFetchNoData)
            {
                dialog.CloseDialog();
                return;
            }

            // Written by the background action and read only in the completion callback, which
            // runs after it.
            bool hasPermissions = false;

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CheckingFetchNoDataNoPermissions));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                () =>
                {
                   hasPermissions = FetchNoDataPermissions.EnsureFetchNoDataPermissions(
                        UserInfo.Get().GetCurrentSEID(), 
                        server);
                },
                () =>
                {
                    progressControls.HideProgress();

                    // A failed check shows the exception message and leaves the dialog open, the
                    // same as a denied permission.
                    if (waiter.Exception != null)
                    {
                        progressControls.ShowError(waiter.Exception.Message);
                        return;
                    }

                    if (hasPermissions)
                    {
                        dialog.CloseDialog();
                        return;
                    }

                    progressControls.ShowError(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.FetchNoDataNoPermissions));
                });
        }
    }
}
