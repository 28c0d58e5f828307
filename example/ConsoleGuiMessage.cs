/*
 * Console message sink for the example program that prints everything to standard output and
 * answers every question yes. ShowMessage writes "title: message", and errors get an "error: "
 * prefix. Every question method goes through ShowQuestion, which prints the question with the
 * positive button text in brackets and returns true. Yes/no therefore answers true, and the
 * yes/no/cancel and checkbox variants map that to Positive, with the checkbox left unchecked.
 */
using System;

using Codice.Client.Common;

namespace PlasticGuiExample
{
    class ConsoleGuiMessage : GuiMessage.IGuiMessage
    {
        public void ShowMessage(string title, string message, GuiMessage.GuiMessageType messageType)
        {
            // The title is printed even when empty, giving ": message". The message type is
            // ignored.
            Console.WriteLine("{0}: {1}", title, message);
        }

        public void ShowError(string message)
        {
            Console.WriteLine("error: " + message);
        }

        public bool ShowQuestion(string title, string message, string positiveButtonText)
        {
            // A null positive button text prints empty brackets, "[]".
            Console.WriteLine("{0}: {1} [{2}]", title, message, positiveButtonText);
            return true;
        }

        public bool ShowYesNoQuestion(string title, string message)
        {
            return ShowQuestion(title, message, "yes");
        }

        public GuiMessage.GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message)
        {
            return ShowQuestion(title, message, "yes") ?
                GuiMessage.GuiMessageResponseButton.Positive : GuiMessage.GuiMessageResponseButton.Negative;
        }

        public GuiMessage.GuiMessageResponseButton ShowQuestionWithCheckBox(
            string title, string message, string positiveButtonText, string negativeButtonText,
            string neutralButtonText, GuiMessage.GuiMessageType messageType,
            MultiLinkLabelData checkBoxText, out bool checkBoxChecked)
        {
            checkBoxChecked = false;
            // The negative and neutral button texts and the message type are not used.
            return ShowQuestion(title, message, positiveButtonText) ?
                GuiMessage.GuiMessageResponseButton.Positive : GuiMessage.GuiMessageResponseButton.Negative;
        }
    }
}
