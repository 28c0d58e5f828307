/*
 * Decides whether to offer the switch-and-shelve feature and, when pending changes stand in the
 * way of a switch, asks to shelve them and reports the outcome. ShouldEnableSwitchAndShelve reads
 * the client config and shows a dialog at most until a choice is saved; AskToShelvePendingChanges
 * shelves through Plastic.API.
 */
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui
{
    public static class SwitchAndShelve
    {
        public interface IEnableSwitchAndShelveFeatureDialog
        {
            bool EnableSwitchAndShelveFeature();
        }

        public static bool ShouldEnableSwitchAndShelve(
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog)
        {
            // Without a dialog the feature cannot be offered.
            if (enableSwitchAndShelveFeatureDialog == null)
                return false;

            ClientConfigData configData = ClientConfig.Get().GetClientConfigData();

            // Any configured action means a choice already exists, so the dialog is not shown
            // again.
            if (!string.IsNullOrEmpty(configData.PendingChangesOnSwitchAction))
                return false;

            if (enableSwitchAndShelveFeatureDialog.EnableSwitchAndShelveFeature())
                return true;

            // Declining saves Ask, so later calls return false at the configured-action check
            // without asking.
            configData.SetPendingChangesOnSwitchAction(UserAction.Ask);
            ClientConfig.Get().Save(configData);
            return false;
        }

        public static PendingChangesBeforeSwitchResult AskToShelvePendingChanges(
            WorkspaceInfo wkInfo,
            string dstObjectName,
            ICmdNotifier notifier,
            IShelvePendingChangesQuestioner questioner,
            PendingChangesBeforeSwitchAction.Action switchAction)
        {
            // A refusal stops the switch and nothing is shelved.
            if (!questioner.ShelvePendingChanges(dstObjectName))
                return PendingChangesBeforeSwitchResult.SwitchNotAllowed;

            long shelvesetId = Plastic.API.ShelvePendingChangesBeforeSwitch(wkInfo, notifier);

            // The second argument is true only when switchAction is ContinueShelveAndBringChanges;
            // the new shelveset id is passed along.
            return new PendingChangesBeforeSwitchResult(
                true,
                switchAction == PendingChangesBeforeSwitchAction.Action.ContinueShelveAndBringChanges,
                shelvesetId);
        }
    }
}
