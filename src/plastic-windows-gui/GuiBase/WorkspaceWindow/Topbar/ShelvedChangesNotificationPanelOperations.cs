/*
 * Discards a shelve from the shelved-changes notification. After an optional confirmation it
 * closes a merge view that shows that shelve, hides the notification, and deletes the shelve's
 * changeset in the background. It then refreshes the shelves view. The shelved-changes updater is
 * disabled for the whole flow and re-enabled both on cancel and on completion.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.PendingChanges;

namespace PlasticGui.WorkspaceWindow.Topbar
{
    public static class ShelvedChangesNotificationPanelOperations
    {
        public static void DiscardShelvedChanges(
            WorkspaceInfo wkInfo,
            ChangesetInfo shelveInfo,
            CheckShelvedChanges.IUpdateShelvedChangesNotification notification,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IViewSwitcher viewSwitcher,
            IRefreshView refreshView)
        {
            // A missing workspace or shelve means there is nothing to discard; every other
            // dependency may be null and is then skipped.
            if (wkInfo == null || shelveInfo == null)
                return;

            if (shelvedChangesUpdater != null)
                shelvedChangesUpdater.Disable();

            if (!AskUserForConfirmation())
            {
                if (shelvedChangesUpdater != null)
                    shelvedChangesUpdater.Enable();

                return;
            }

            // The merge view is closed before the delete starts, and only when it shows this very
            // shelve.
            if (IsMergeViewOpenForShelveset(shelveInfo, viewSwitcher))
                viewSwitcher.CloseMergeView();

            if (notification != null)
                notification.Hide(wkInfo);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate ()
                {
                    RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);
                    Plastic.API.DeleteChangeset(repSpec, shelveInfo);
                },
                delegate ()
                {
                    if (shelvedChangesUpdater != null)
                    {
                        shelvedChangesUpdater.Enable();
                    }

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);

                        // On failure the notification has already been hidden, so an immediate
                        // updater pass is triggered after the error is shown.
                        if (shelvedChangesUpdater != null)
                            shelvedChangesUpdater.Update(System.DateTime.Now);

                        return;
                    }

                    if (refreshView != null)
                        refreshView.ForType(ViewType.ShelvesView);
                });
        }

        static bool AskUserForConfirmation()
        {
            // With confirmation turned off, the discard proceeds at once.
            if (!PlasticGuiConfig.Get().Configuration.AskForConfirmationToDiscardShelve)
                return true;

            bool shouldNotShowAgain;

            GuiMessage.GuiMessageResponseButton result = GuiMessage.ShowQuestionWithCheckBox(
                PlasticLocalization.GetString(PlasticLocalization.Name.DiscardShelveConfirmationTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.DiscardShelveConfirmationMessage),
                PlasticLocalization.GetString(PlasticLocalization.Name.Yes),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                null,
                GuiMessage.GuiMessageType.Question,
                new MultiLinkLabelData(
                    PlasticLocalization.GetString(PlasticLocalization.Name.DontAskMeAgain)),
                out shouldNotShowAgain);

            // Ticking the box turns confirmation off and saves that setting even when the user
            // cancels this time.
            if (shouldNotShowAgain)
            {
                PlasticGuiConfig.Get().Configuration.AskForConfirmationToDiscardShelve = false;
                PlasticGuiConfig.Get().Save();
            }

            // Only the first button, labelled Yes, confirms.
            return result == GuiMessage.GuiMessageResponseButton.Button1;
        }

        static bool IsMergeViewOpenForShelveset(ChangesetInfo shelveInfo, IViewSwitcher viewSwitcher)
        {
            if (viewSwitcher == null)
                return false;

            IMergeView mergeView = viewSwitcher.GetMergeView();

            if (mergeView == null)
                return false;

            ObjectInfo objectInfo = mergeView.GetObjectInfo();

            // Only changeset objects can match; the final comparison relies on ChangesetInfo
            // equality with the shelve.
            if (!(objectInfo is ChangesetInfo))
                return false;

            return objectInfo.Equals(shelveInfo);
        }
    }
}
