/*
 * Decides whether shelving should undo or keep the local changes. A stored preference other than
 * Ask is returned directly. Otherwise a question dialog with a "don't ask again" checkbox is
 * shown. If the box is ticked and a real choice was made, that choice is saved to the
 * configuration, so later calls skip the dialog.
 */
using System;

using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class UndoChangesAfterShelve
    {
        public static UndoShelveBehavior AskUser(Action dontAskAgainCheckBoxLinkClick)
        {
            if (PlasticGuiConfig.Get().Configuration.ShelvingUndoBehavior !=
                UndoShelveBehavior.Ask)
                return PlasticGuiConfig.Get().Configuration.ShelvingUndoBehavior;

            // The dialog is shown only while the stored preference is Ask.
            return AskUserForUndoBehavior(dontAskAgainCheckBoxLinkClick);
        }

        static UndoShelveBehavior AskUserForUndoBehavior(
            Action dontAskAgainCheckBoxLinkClick)
        {
            MultiLinkLabelData linkData = new MultiLinkLabelData(
                PlasticLocalization.GetString(PlasticLocalization.Name.DontAskMeAgainWithAction),
                PlasticLocalization.GetString(PlasticLocalization.Name.ShelveOptions),
                dontAskAgainCheckBoxLinkClick);

            bool bChecked;
            GuiMessage.GuiMessageResponseButton dialogResult =
                GuiMessage.ShowQuestionWithCheckBox(
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoChangesAfterShelveRequest),
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoChangesAfterShelveRequestMessage),
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoChangesAfterShelve),
                    null, PlasticLocalization.GetString(PlasticLocalization.Name.KeepChangesAfterShelve),
                    GuiMessage.GuiMessageType.Question,
                    linkData,
                    out bChecked);

            UndoShelveBehavior result = GetUndoBehavior(dialogResult);

            // An unticked box or a dismissed dialog saves nothing, so this code never stores Ask
            // as the preference.
            if (!bChecked || result == UndoShelveBehavior.Ask)
                return result;

            PlasticGuiConfig.Get().Configuration.ShelvingUndoBehavior = result;
            PlasticGuiConfig.Get().Save();

            return result;
        }

        static UndoShelveBehavior GetUndoBehavior(GuiMessage.GuiMessageResponseButton dialogResult)
        {
            // The mapping follows the button labels passed to ShowQuestionWithCheckBox: Button1
            // carries the undo label and Button3 the keep label, with no second button. Any other
            // response, such as closing the dialog, falls through to Ask.
            switch (dialogResult)
            {
                case GuiMessage.GuiMessageResponseButton.Button1:
                    return UndoShelveBehavior.UndoChanges;
                case GuiMessage.GuiMessageResponseButton.Button3:
                    return UndoShelveBehavior.KeepChanges;
            }

            return UndoShelveBehavior.Ask;
        }
    }
}
