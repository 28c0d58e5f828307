/*
 * Creates a repository and a workspace of it inside a fresh temporary folder. It points
 * process-wide state at them: the PLASTIC_CONFIG_FOLDER variable, the GUI config, GuiMessage and
 * Plastic.API. Dispose undoes those settings and deletes the folder, so each instance must be
 * disposed before the next is made, and tests using it cannot overlap. CheckinFiles writes files
 * into the workspace, checks them in on the workspace's branch and records the new changeset as
 * loaded. The path helpers convert between slash-separated paths relative to the workspace root
 * and full local paths.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;

namespace PlasticGui.Tests
{
    // A repository on the stand-in server and a workspace of it in a temp folder.
    internal class TestWorkspace : IDisposable
    {
        internal readonly string TempFolder;
        internal readonly RepositorySpec RepSpec;
        internal readonly WorkspaceInfo Info;
        internal readonly IPlasticAPI Api;

        internal TestWorkspace()
        {
            // The "N" format gives 32 hex digits without hyphens, so each instance gets its own
            // folder.
            TempFolder = Path.Combine(Path.GetTempPath(), "plasticwk-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TempFolder);
            // The config folder sits inside TempFolder, so the recursive delete in Dispose removes
            // it too.
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(TempFolder, "config"));
            PlasticGuiConfig.InitAndSetConfigFileForTesting(
                PlasticGuiConfigData.GetDefaultPlasticGuiConfigData(), PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE);

            // From here on, any error an operation shows through GuiMessage surfaces as an
            // exception in the test.
            GuiMessage.Initialize(new ErrorThrowingGuiMessage());
            Api = new PlasticAPI();
            Plastic.API = Api;

            // A fresh server name per instance keeps repositories made by different tests apart.
            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            RepSpec = Api.CreateRepository(server, "game").GetRepSpec();
            Info = Api.CreateWorkspace(Path.Combine(TempFolder, "wk"), "wk", RepSpec.ToString());
        }

        public void Dispose()
        {
            // Each process-wide setting made in the constructor is cleared, and the recursive
            // delete removes the workspaces and the config folder together.
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            PlasticGuiConfig.ResetForTesting();
            Directory.Delete(TempFolder, true);
        }

        /// <summary>
        /// Further workspaces of the same repository are placed as sibling folders under
        /// TempFolder.
        /// </summary>
        internal WorkspaceInfo CreateOtherWorkspace(string name)
        {
            return Api.CreateWorkspace(Path.Combine(TempFolder, name), name, RepSpec.ToString());
        }

        internal string GetPath(string relativePath)
        {
            // For example, "src/a.cs" becomes ClientPath joined with src and a.cs using the
            // platform separator.
            return Path.Combine(Info.ClientPath, relativePath.Replace('/', Path.DirectorySeparatorChar));
        }

        internal void Write(string relativePath, string text)
        {
            File.WriteAllText(GetPath(relativePath), text);
        }

        internal string Read(string relativePath)
        {
            return File.ReadAllText(GetPath(relativePath));
        }

        // Makes a changeset with the given "path=text" files on the server and loads it in the workspace.
        internal long CheckinFiles(params string[] files)
        {
            // Each argument is "path=text" split on '='. Only the piece between the first and
            // second '=' is written, so the text must not contain '='. The server key gets a
            // leading "/", and the bytes are read back from disk so the stored content matches the
            // file exactly.
            RepositoryData repository = WorkspaceContent.GetRepository(Info);
            Dictionary<string, RevisionInfo> tree = WorkspaceContent.GetLoadedTree(Info);
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();

            foreach (string file in files)
            {
                string[] parts = file.Split('=');
                Write(parts[0], parts[1]);
                contents["/" + parts[0]] = File.ReadAllBytes(GetPath(parts[0]));
            }

            // The checkin builds on the currently loaded tree. Setting the loaded changeset
            // afterwards makes the workspace appear to be at the new changeset.
            ChangesetInfo changeset = repository.Checkin(
                repository.GetBranch(WorkspaceStore.GetBranchName(Info)), "files", Environment.UserName,
                tree, contents);
            WorkspaceContent.SetLoadedChangeset(Info, changeset.ChangesetId);
            return changeset.ChangesetId;
        }

        internal string Describe(ChangeInfo change)
        {
            // For example, "src/a.cs Changed", with " from old/a.cs" appended only when the change
            // has an old path.
            string result = GetRelative(change.Path) + " " + change.ChangeTypes;
            return change.OldPath == null ? result : result + " from " + GetRelative(change.OldPath);
        }

        // The operations show their errors through GuiMessage: a test fails with them; questions are answered yes.
        class ErrorThrowingGuiMessage : GuiMessage.IGuiMessage
        {
            /// <summary>
            /// Only Critical messages throw. Other messages are ignored so that informational
            /// output does not fail a test.
            /// </summary>
            void GuiMessage.IGuiMessage.ShowMessage(string title, string message, GuiMessage.GuiMessageType messageType)
            {
                if (messageType == GuiMessage.GuiMessageType.Critical)
                    throw new InvalidOperationException(message);
            }

            void GuiMessage.IGuiMessage.ShowError(string message)
            {
                throw new InvalidOperationException(message);
            }

            /// <summary>
            /// Every question is answered yes, or Positive with the checkbox left unchecked, so
            /// operations go ahead without prompting.
            /// </summary>
            bool GuiMessage.IGuiMessage.ShowQuestion(string title, string message, string positiveButtonText)
            {
                return true;
            }

            bool GuiMessage.IGuiMessage.ShowYesNoQuestion(string title, string message)
            {
                return true;
            }

            GuiMessage.GuiMessageResponseButton GuiMessage.IGuiMessage.ShowYesNoCancelQuestion(string title, string message)
            {
                return GuiMessage.GuiMessageResponseButton.Positive;
            }

            GuiMessage.GuiMessageResponseButton GuiMessage.IGuiMessage.ShowQuestionWithCheckBox(
                string title, string message, string positiveButtonText, string negativeButtonText,
                string neutralButtonText, GuiMessage.GuiMessageType messageType,
                MultiLinkLabelData checkBoxText, out bool checkBoxChecked)
            {
                checkBoxChecked = false;
                return GuiMessage.GuiMessageResponseButton.Positive;
            }
        }

        string GetRelative(string path)
        {
            // This is the inverse of GetPath: it turns a full path under the workspace into a
            // slash-separated relative path.
            return Path.GetRelativePath(Info.ClientPath, path).Replace(Path.DirectorySeparatorChar, '/');
        }
    }
}
