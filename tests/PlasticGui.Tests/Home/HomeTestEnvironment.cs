/*
 * Sets up and tears down the process-wide state the Home tests need: a unique temp folder, a
 * configuration folder redirected through an environment variable, new API objects stored in the
 * static Plastic.API and Plastic.ConfigAPI, in-memory GUI configuration and a recorder for GUI
 * messages. Tests create it in a using block so that Dispose resets each of those statics and
 * deletes the folder even when an assertion fails. Because the state is global, every test class
 * that uses it is in the same xUnit collection, so their tests run one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.Tests.Home
{
    // A temp configuration folder, the API over the stand-in server, and windows that record what they are told.
    public class HomeTestEnvironment : IDisposable
    {
        /// <summary>
        /// Unique for each instance because of the GUID, so runs never share files; Dispose deletes
        /// it together with everything written under it.
        /// </summary>
        public readonly string TempFolder;
        /// <summary>
        /// A new server name for each instance, shaped "server-" plus 32 hex digits plus ":8087",
        /// so repositories created by one test never appear in another.
        /// </summary>
        public readonly string Server;
        /// <summary>
        /// Passed to operations both as the progress controls and as the dialog closer; Errors
        /// collects ShowError messages and Closed records CloseDialog.
        /// </summary>
        public readonly Progress ProgressControls = new Progress();
        /// <summary>
        /// Registered with GuiMessage in the constructor, so errors and questions raised through
        /// GuiMessage reach this object.
        /// </summary>
        public readonly Messages GuiMessages = new Messages();

        public HomeTestEnvironment()
        {
            // The "N" format gives 32 hex digits with no hyphens, which keeps the folder name free
            // of separators.
            TempFolder = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TempFolder);
            // Points the configuration folder into the temp folder; only TempFolder is created
            // here, not the "config" subfolder.
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(TempFolder, "config"));

            Server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            // New objects for each environment, so repositories and workspaces from an earlier
            // test do not carry over.
            Plastic.API = new PlasticAPI();
            Plastic.ConfigAPI = new PlasticConfigAPI();
            PlasticGuiConfig.InitAsDefaultInMemory();
            GuiMessage.Initialize(GuiMessages);
        }

        public void Dispose()
        {
            // Reverses the constructor step by step, so the next environment starts from null
            // statics, the regular GUI config file name and no config-folder variable.
            Plastic.API = null;
            Plastic.ConfigAPI = null;
            GuiMessage.Initialize(null);
            PlasticGuiConfig.SetConfigFile(PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE);
            PlasticGuiConfig.ResetForTesting();
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            // Recursive delete removes workspaces and config files created during the test; it
            // throws if a file under the folder is still open.
            Directory.Delete(TempFolder, true);
        }

        /// <summary>
        /// Records only errors and whether the dialog was closed; all other notifications are
        /// ignored, so tests judge success by Closed being true and Errors being empty.
        /// </summary>
        public class Progress : IProgressControls, IPlasticDialogCloser
        {
            public readonly List<string> Errors = new List<string>();
            /// <summary>
            /// Nothing in this class resets it, so a test that checks a second operation must set
            /// it back to false itself.
            /// </summary>
            public bool Closed;

            public void ShowProgress(string message) { }
            public void HideProgress() { }
            public void ShowNotification(string message) { }
            public void ShowError(string message) { Errors.Add(message); }
            public void ShowWarning(string message) { }
            public void ShowSuccess(string message) { }
            public void CloseDialog() { Closed = true; }
        }

        /// <summary>
        /// Every question is answered with Answer, true by default, so confirmations go ahead; the
        /// three-way questions map true to Positive and false to Negative and never return any
        /// other button.
        /// </summary>
        public class Messages : GuiMessage.IGuiMessage
        {
            public readonly List<string> Errors = new List<string>();
            public bool Answer = true;

            public void ShowMessage(string title, string message, GuiMessage.GuiMessageType messageType) { }
            public void ShowError(string message) { Errors.Add(message); }
            public bool ShowQuestion(string title, string message, string positiveButtonText) { return Answer; }
            public bool ShowYesNoQuestion(string title, string message) { return Answer; }
            public GuiMessage.GuiMessageResponseButton ShowYesNoCancelQuestion(string title, string message) { return Answer ? GuiMessage.GuiMessageResponseButton.Positive : GuiMessage.GuiMessageResponseButton.Negative; }
            public GuiMessage.GuiMessageResponseButton ShowQuestionWithCheckBox(
                string title, string message, string positiveButtonText, string negativeButtonText,
                string neutralButtonText, GuiMessage.GuiMessageType messageType,
                MultiLinkLabelData checkBoxText, out bool checkBoxChecked)
            {
                // The checkbox is always reported as unchecked.
                checkBoxChecked = false;
                return Answer ? GuiMessage.GuiMessageResponseButton.Positive : GuiMessage.GuiMessageResponseButton.Negative;
            }
        }
    }
}
