// Stand-in for GuiMessage of the client core (Codice.Client.Common): a static facade over the IGuiMessage the caller installs.
namespace Codice.Client.Common
{
    public static class GuiMessage
    {
        public enum GuiMessageType
        {
            None,
            Informative,
            Warning,
            Critical,
            Question
        }

        public enum GuiMessageResponseButton
        {
            Positive,
            Negative,
            Neutral,
            Primary,
            Button1,
            Button2,
            Button3,
            Cancel,
            No
        }

        public interface IGuiMessage
        {
            void ShowMessage(string title, string message, GuiMessageType messageType);
            void ShowError(string message);
            bool ShowQuestion(string title, string message, string positiveButtonText);
            bool ShowYesNoQuestion(string title, string message);
            GuiMessageResponseButton ShowQuestionWithCheckBox(
                string title, string message, string positiveButtonText, string negativeButtonText,
                string neutralButtonText, GuiMessageType messageType, MultiLinkLabelData checkBoxText,
                out bool checkBoxChecked);

            GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message);
        }

        public static void Initialize(IGuiMessage guiMessage)
        {
            mGuiMessage = guiMessage;
        }

        public static void ShowError(string message)
        {
            mGuiMessage.ShowError(message);
        }

        public static void ShowWarning(string message)
        {
            ShowWarning(string.Empty, message);
        }

        public static void ShowWarning(string title, string message)
        {
            mGuiMessage.ShowMessage(title, message, GuiMessageType.Warning);
        }

        public static bool ShowQuestion(string title, string message, string positiveButtonText)
        {
            return mGuiMessage.ShowQuestion(title, message, positiveButtonText);
        }

        // The installed IGuiMessage asks with its positive button; any other answer is the negative one.
        public static GuiMessageResponseButton ShowQuestion(
            string title, string message, string positiveButtonText, string negativeButtonText)
        {
            return mGuiMessage.ShowQuestion(title, message, positiveButtonText) ?
                GuiMessageResponseButton.Positive : GuiMessageResponseButton.Negative;
        }

        // Asks the installed IGuiMessage with the positive button; yes is the primary answer.
        public static GuiMessageResponseButton ShowQuestion(
            string title, string message, string negativeButtonText, string positiveButtonText, string neutralButtonText)
        {
            // With a third button, the installed IGuiMessage answers which button (Button1, Button2, Button3).
            if (neutralButtonText != null)
            {
                bool checkBoxChecked;
                return mGuiMessage.ShowQuestionWithCheckBox(title, message, negativeButtonText, positiveButtonText,
                    neutralButtonText, GuiMessageType.Question, null, out checkBoxChecked);
            }

            return mGuiMessage.ShowQuestion(title, message, positiveButtonText) ?
                GuiMessageResponseButton.Primary : GuiMessageResponseButton.Negative;
        }

        public static bool ShowQuestionWithLearnMore(
            string title, string message, string positiveButtonText, string negativeButtonText,
            MultiLinkLabelData learnMoreLink)
        {
            return mGuiMessage.ShowQuestion(title, message, positiveButtonText);
        }

        public static bool ShowYesNoQuestion(string title, string message)
        {
            return mGuiMessage.ShowYesNoQuestion(title, message);
        }

        public static bool ShowYesNoMessage(string title, string message, GuiMessageType messageType)
        {
            return mGuiMessage.ShowYesNoQuestion(title, message);
        }

        public static GuiMessageResponseButton ShowQuestionWithCheckBox(
            string title, string message, string positiveButtonText, string negativeButtonText,
            string neutralButtonText, GuiMessageType messageType, MultiLinkLabelData checkBoxText,
            out bool checkBoxChecked)
        {
            return mGuiMessage.ShowQuestionWithCheckBox(
                title, message, positiveButtonText, negativeButtonText,
                neutralButtonText, messageType, checkBoxText, out checkBoxChecked);
        }

        static IGuiMessage mGuiMessage;
    }
}
