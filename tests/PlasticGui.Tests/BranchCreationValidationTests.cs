using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class BranchCreationValidationTests : IDisposable
    {
        public BranchCreationValidationTests()
        {
            Plastic.API = new PlasticAPI();
            GuiMessage.Initialize(mGuiMessage);

            mRepSpec = Plastic.API.CreateRepository(
                "server-" + Guid.NewGuid().ToString("N") + ":8087", "game").GetRepSpec();
            mMain = Plastic.API.GetMainBranch(mRepSpec);
        }

        public void Dispose()
        {
            Plastic.API = null;
            GuiMessage.Initialize(null);
        }

        [Fact]
        public void NewBranchNameClosesTheDialog()
        {
            Validate(mRepSpec, "task001");

            Assert.True(mDialog.Closed);
            Assert.Empty(mProgress.Errors);
        }

        [Fact]
        public void ExistingBranchNameIsShownAsAnError()
        {
            Plastic.API.CreateChildBranch(mRepSpec, mMain, "task001", string.Empty);

            Validate(mRepSpec, "task001");

            Assert.False(mDialog.Closed);
            Assert.Contains("task001", Assert.Single(mProgress.Errors));
        }

        [Fact]
        public void FailureOfTheServerReachesTheExceptionsHandler()
        {
            RepositorySpec missing = RepositorySpec.BuildFromNameAndResolvedServer(
                "missing", mRepSpec.Server);

            Validate(missing, "task001");

            Assert.False(mDialog.Closed);
            Assert.False(mProgress.InProgress);
            Assert.Contains("missing", Assert.Single(mGuiMessage.Errors));
        }

        void Validate(RepositorySpec repSpec, string branchName)
        {
            BranchCreationData data = new BranchCreationData(
                repSpec, mMain, mMain.Changeset, branchName, string.Empty, null, false);

            BranchCreationValidation.AsyncValidation(data, mDialog, mProgress);
        }

        class DialogCloser : IPlasticDialogCloser
        {
            public bool Closed;

            public void CloseDialog()
            {
                Closed = true;
            }
        }

        class ProgressControls : IProgressControls
        {
            public readonly List<string> Errors = new List<string>();
            public bool InProgress;

            public void ShowProgress(string message) { InProgress = true; }
            public void HideProgress() { InProgress = false; }
            public void ShowNotification(string message) { }
            public void ShowError(string message) { Errors.Add(message); }
            public void ShowWarning(string message) { }
            public void ShowSuccess(string message) { }
        }

        class RecordedGuiMessage : GuiMessage.IGuiMessage
        {
            public readonly List<string> Errors = new List<string>();

            public void ShowMessage(string title, string message, GuiMessage.GuiMessageType messageType) { }
            public void ShowError(string message) { Errors.Add(message); }
            public bool ShowQuestion(string title, string message, string positiveButtonText) { return false; }
            public bool ShowYesNoQuestion(string title, string message) { return false; }
            public GuiMessage.GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message) { return GuiMessage.GuiMessageResponseButton.Negative; }
            public GuiMessage.GuiMessageResponseButton ShowQuestionWithCheckBox(
                string title, string message, string positiveButtonText, string negativeButtonText,
                string neutralButtonText, GuiMessage.GuiMessageType messageType,
                MultiLinkLabelData checkBoxText, out bool checkBoxChecked)
            {
                checkBoxChecked = false;
                return GuiMessage.GuiMessageResponseButton.Negative;
            }
        }

        readonly RepositorySpec mRepSpec;
        readonly BranchInfo mMain;
        readonly DialogCloser mDialog = new DialogCloser();
        readonly ProgressControls mProgress = new ProgressControls();
        readonly RecordedGuiMessage mGuiMessage = new RecordedGuiMessage();
    }
}
