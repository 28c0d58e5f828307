/*
 * Base class for tests that need a repository and a workspace. Each test gets a new temp folder
 * with a config folder, and the constructor resets the stored view queries and workspace UI
 * configuration. GUI messages go to a recording TestGuiMessage, and a new PlasticAPI is installed.
 * The constructor then creates repository "game" on a unique server with workspace "wk" on it, and
 * derived tests reach these through mRepSpec, mWkInfo and mGuiMessage. Dispose resets the same
 * stores, clears the API and the environment variable and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Filters;
using PlasticGui.WorkspaceWindow.Filters.Date;
using PlasticGui.WorkspaceWindow.QueryViews;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.QueryViews.Shelves;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Tests of the "PlasticAPI" collection never run at the same time, which the shared
    /// environment variable, static stores and Plastic.API set here depend on.
    /// </summary>
    [Collection("PlasticAPI")]
    public abstract class RepositoryTest : IDisposable
    {
        protected RepositoryTest()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "queryviews-" + Guid.NewGuid().ToString("N"));
            mConfigFolder = Path.Combine(mTempFolder, "config");
            Directory.CreateDirectory(mConfigFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", mConfigFolder);
            // Both stores are reset again in Dispose, so saved queries or UI settings do not carry
            // over from one test to the next.
            ViewQueryStorer.ResetForTesting();
            WorkspaceUIConfiguration.ResetForTesting();

            // Field initializers run before the constructor body, so mGuiMessage already exists
            // when it is registered here.
            GuiMessage.Initialize(mGuiMessage);

            PlasticAPI api = new PlasticAPI();
            Plastic.API = api;

            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mRepSpec = api.CreateRepository(server, "game").GetRepSpec();
            // The spec's string form, "game@server", tells CreateWorkspace which repository the
            // workspace works on.
            mWkInfo = api.CreateWorkspace(Path.Combine(mTempFolder, "wk"), "wk", mRepSpec.ToString());
        }

        public void Dispose()
        {
            ViewQueryStorer.ResetForTesting();
            WorkspaceUIConfiguration.ResetForTesting();
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        /// <summary>
        /// Any plain message or error throws with its text, so an unexpected dialog fails the test.
        /// Each question is recorded in Questions and answered from Answer, which tests may change
        /// before acting.
        /// </summary>
        protected class TestGuiMessage : GuiMessage.IGuiMessage
        {
            internal bool CheckBoxAnswer;
            internal GuiMessage.GuiMessageResponseButton Answer = GuiMessage.GuiMessageResponseButton.Positive;
            internal List<string> Questions = new List<string>();

            public void ShowMessage(string title, string message, GuiMessage.GuiMessageType messageType)
            {
                throw new InvalidOperationException(message);
            }

            public void ShowError(string message)
            {
                throw new InvalidOperationException(message);
            }

            public bool ShowQuestion(string title, string message, string positiveButtonText)
            {
                Questions.Add(message);
                // Yes only when Answer is Positive; any other button counts as no.
                return Answer == GuiMessage.GuiMessageResponseButton.Positive;
            }

            public bool ShowYesNoQuestion(string title, string message)
            {
                Questions.Add(message);
                return Answer == GuiMessage.GuiMessageResponseButton.Positive;
            }

            public GuiMessage.GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message)
            {
                Questions.Add(message);
                return Answer;
            }

            public GuiMessage.GuiMessageResponseButton ShowQuestionWithCheckBox(
                string title, string message, string positiveButtonText, string negativeButtonText,
                string neutralButtonText, GuiMessage.GuiMessageType messageType,
                MultiLinkLabelData checkBoxText, out bool checkBoxChecked)
            {
                Questions.Add(message);
                // The check box result comes from CheckBoxAnswer, which is false unless a test
                // sets it.
                checkBoxChecked = CheckBoxAnswer;
                return Answer;
            }
        }

        protected readonly TestGuiMessage mGuiMessage = new TestGuiMessage();
        protected readonly string mTempFolder;
        protected readonly string mConfigFolder;
        protected readonly RepositorySpec mRepSpec;
        protected readonly WorkspaceInfo mWkInfo;
    }
}
