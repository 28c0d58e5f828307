/*
 * Console implementation of the GUI message interface that writes to standard error. Every
 * question overload funnels into ShowQuestion, which prints through ShowMessage and returns false.
 * The yes/no/cancel form turns that into Negative, and the checkbox form also reports the box as
 * unchecked.
 */
using System;

using Codice.Client.Common;

namespace Codice.CM.SemanticMerge.Gui
{
    // The tool's messages on standard error; with no one to answer, every question is answered no.
    class ConsoleGuiMessage : GuiMessage.IGuiMessage
    {
        public void ShowMessage(string title, string message, GuiMessage.GuiMessageType messageType)
        {
            // A null or empty title prints only the message; otherwise title "Merge" and message
            // "done" print "Merge: done". The message type is not used.
            Console.Error.WriteLine(string.IsNullOrEmpty(title) ? message : title + ": " + message);
        }

        public void ShowError(string message)
        {
            Console.Error.WriteLine(message);
        }

        public bool ShowQuestion(string title, string message, string positiveButtonText)
        {
            // The positive button text is not printed.
            ShowMessage(title, message, GuiMessage.GuiMessageType.Question);
            return false;
        }

        public bool ShowYesNoQuestion(string title, string message)
        {
            return ShowQuestion(title, message, null);
        }

        public GuiMessage.GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message)
        {
            // The result of ShowQuestion is discarded, so Cancel is never returned.
            ShowQuestion(title, message, null);
            return GuiMessage.GuiMessageResponseButton.Negative;
        }

        public GuiMessage.GuiMessageResponseButton ShowQuestionWithCheckBox(
            string title, string message, string positiveButtonText, string negativeButtonText,
            string neutralButtonText, GuiMessage.GuiMessageType messageType,
            MultiLinkLabelData checkBoxText, out bool checkBoxChecked)
        {
            checkBoxChecked = false;
            // The button texts and message type are not used.
            return ShowYesNoCancelQuestion(title, message);
        }
    }
}
