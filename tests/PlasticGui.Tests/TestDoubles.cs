/*
 * Records what code sends to the progress area, the dialog closer and the message boxes, so tests
 * can assert on it afterwards. Each class keeps its state in public fields that tests read
 * directly. In RecordingGuiMessage, tests set Answer and ThrowOnError before the call to decide
 * how questions are answered and what an error does.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;

namespace PlasticGui.Tests
{
    // The window's progress area: records the errors and whether an operation is in progress.
    class RecordingProgressControls : IProgressControls
    {
        public readonly List<string> Errors = new List<string>();
        /// <summary>
        /// After an operation this reads false if HideProgress was the last call, or if
        /// ShowProgress was never called.
        /// </summary>
        public bool InProgress;

        public void ShowProgress(string message) { InProgress = true; }
        public void HideProgress() { InProgress = false; }
        /// <summary>
        /// Notifications, warnings and successes are dropped, so only errors can be asserted on.
        /// </summary>
        public void ShowNotification(string message) { }
        public void ShowError(string message) { Errors.Add(message); }
        public void ShowWarning(string message) { }
        public void ShowSuccess(string message) { }
    }

    class RecordingDialogCloser : IPlasticDialogCloser
    {
        public bool Closed;

        public void CloseDialog()
        {
            Closed = true;
        }
    }

    // The message boxes: errors are recorded (or thrown), questions get Answer.
    class RecordingGuiMessage : GuiMessage.IGuiMessage
    {
        public readonly List<string> Errors = new List<string>();
        public bool Answer;
        public bool ThrowOnError;

        public void ShowMessage(string title, string message, GuiMessage.GuiMessageType messageType) { }

        public void ShowError(string message)
        {
            // With ThrowOnError set, the message becomes an exception that fails the running code
            // and is not added to Errors.
            if (ThrowOnError)
                throw new InvalidOperationException(message);

            Errors.Add(message);
        }

        public bool ShowQuestion(string title, string message, string positiveButtonText) { return Answer; }
        public bool ShowYesNoQuestion(string title, string message) { return Answer; }

        public GuiMessage.GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message)
        {
            return GetButton();
        }

        public GuiMessage.GuiMessageResponseButton ShowQuestionWithCheckBox(
            string title, string message, string positiveButtonText, string negativeButtonText,
            string neutralButtonText, GuiMessage.GuiMessageType messageType,
            MultiLinkLabelData checkBoxText, out bool checkBoxChecked)
        {
            checkBoxChecked = false;
            return GetButton();
        }

        /// <summary>
        /// Answer true maps to Positive and false to Negative. No other button is ever returned, so
        /// cancel and neutral paths are never taken.
        /// </summary>
        GuiMessage.GuiMessageResponseButton GetButton()
        {
            return Answer ? GuiMessage.GuiMessageResponseButton.Positive : GuiMessage.GuiMessageResponseButton.Negative;
        }
    }
}
