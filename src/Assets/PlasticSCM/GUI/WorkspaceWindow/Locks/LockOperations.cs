/*
 * Removes or releases a set of locks on the server after the user confirms, then refreshes the
 * affected views. RemoveLocks and ReleaseLocks follow the same steps: return on an empty list,
 * confirm through a dialog with a documentation link, show singular or plural progress text,
 * record feature usage, make the server call through a thread waiter, and handle the result
 * afterwards. A failure is displayed and stops there, so no view is refreshed and
 * endOperationDelegate is not called. On success the calling view is refreshed first, then the
 * items, workspace explorer and locks views when refreshView is supplied.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Locks;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.Client.Common.FsNodeReaders;

namespace PlasticGui.WorkspaceWindow.Locks
{
    public static class LockOperations
    {
        public static void RemoveLocks(
            RepositorySpec repSpec,
            List<LockInfo> locksToRemove,
            IRefreshableView refreshableView,
            IRefreshView refreshView,
            IProgressControls progressControls,
            Action endOperationDelegate)
        {
            // An empty list returns before the dialog, so nothing is shown and no progress starts.
            if (locksToRemove.Count == 0)
                return;

            // Declining the confirmation returns without contacting the server.
            if (!ConfirmsOperation(
                PlasticLocalization.Name.ConfirmRemoveLocksTitle,
                PlasticLocalization.Name.RemoveLocksMessageSingular,
                PlasticLocalization.Name.RemoveLocksMessagePlural,
                PlasticLocalization.Name.RemoveLocksButton,
                locksToRemove.Count))
                return;

            // One lock uses the singular text; two or more use the plural text with the count
            // filled in.
            progressControls.ShowProgress(locksToRemove.Count == 1 ?
                PlasticLocalization.GetString(PlasticLocalization.Name.RemovingLocksSingular) :
                PlasticLocalization.GetString(PlasticLocalization.Name.RemovingLocksPlural, locksToRemove.Count));

            TrackFeatureUseEvent.For(repSpec, "remove lock");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.RemoveLocks(repSpec, locksToRemove);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // Progress is hidden before this check, so it disappears whether or not the
                    // call failed.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    refreshableView.Refresh();

                    // refreshView and endOperationDelegate are optional and are skipped when null.
                    if (refreshView != null)
                    {
                        refreshView.ForType(ViewType.ItemsView);
                        refreshView.ForType(ViewType.WorkspaceExplorerView);
                        refreshView.ForType(ViewType.LocksView);
                    }

                    if (endOperationDelegate != null)
                        endOperationDelegate();
                });
        }

        public static void ReleaseLocks(
            RepositorySpec repSpec,
            List<LockInfo> locksToRelease,
            IRefreshableView refreshableView,
            IRefreshView refreshView,
            IProgressControls progressControls,
            Action endOperationDelegate)
        {
            if (locksToRelease.Count == 0)
                return;

            if (!ConfirmsOperation(
                PlasticLocalization.Name.ConfirmReleaseLocksTitle,
                PlasticLocalization.Name.ReleaseLocksMessageSingular,
                PlasticLocalization.Name.ReleaseLocksMessagePlural,
                PlasticLocalization.Name.ReleaseLocksButton,
                locksToRelease.Count))
                return;

            progressControls.ShowProgress(locksToRelease.Count == 1 ?
                PlasticLocalization.GetString(PlasticLocalization.Name.ReleasingLocksSingular) :
                PlasticLocalization.GetString(PlasticLocalization.Name.ReleasingLocksPlural, locksToRelease.Count));

            TrackFeatureUseEvent.For(repSpec, "release lock");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Same flow as RemoveLocks, but calling ReleaseLocks on the server.
                    Plastic.API.ReleaseLocks(repSpec, locksToRelease);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    refreshableView.Refresh();

                    if (refreshView != null)
                    {
                        refreshView.ForType(ViewType.ItemsView);
                        refreshView.ForType(ViewType.WorkspaceExplorerView);
                        refreshView.ForType(ViewType.LocksView);
                    }

                    if (endOperationDelegate != null)
                        endOperationDelegate();
                });
        }

        static bool ConfirmsOperation(
            PlasticLocalization.Name title,
            PlasticLocalization.Name messageSingular,
            PlasticLocalization.Name messagePlural,
            PlasticLocalization.Name yesButton,
            int count)
        {
            // The dialog carries a learn-more link to the documentation on releasing and removing
            // locks.
            MultiLinkLabelData multiLinkLabel = new MultiLinkLabelData(
                "{0}",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.LearnMoreAboutReleaseRemoveLocks),
                UnityUrl.Documentation.ReleaseAndRemoveLock());

            // The message switches on count: for example, 1 shows the singular message and 3 shows
            // the plural message with 3 filled in.
            return GuiMessage.ShowQuestionWithLearnMore(
                PlasticLocalization.GetString(title),
                count == 1 ?
                    PlasticLocalization.GetString(messageSingular) :
                    PlasticLocalization.GetString(messagePlural, count),
                PlasticLocalization.GetString(yesButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                multiLinkLabel);
        }
    }
}
