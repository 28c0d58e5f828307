/*
 * Launches files in external programs, either with the system's default handler or with a chosen
 * executable, and branches by platform. OpenFile and OpenFileWith each handle one file, while Open
 * and OpenWith loop over a list and call them. Windows and other non-Mac systems use shell
 * execution, and macOS runs the open command with quoted arguments. The static IsUnitTesting flag
 * makes both single-file methods return before any process starts. GetOpenFileWithProcessInfo is
 * public and builds the command line without launching anything.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

using Codice.Utils;
using Codice.Client.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Commands.WkTree;
using PlasticGui.Help.Actions;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class OpenOperation
    {
        /// <summary>
        /// Shared by every call: when true, OpenFile and OpenFileWith return before creating a
        /// process.
        /// </summary>
        public static bool IsUnitTesting { get; set; }

        public static void OpenFile(string path)
        {
            if (path == null)
                return;

            if (IsUnitTesting)
                return;

            if (PlatformIdentifier.IsWindows())
            {
                // The path is converted before use, and the converted value also sets the working
                // directory below.
                path = ConvertNetworkPathToLocalPath.ConvertIfNeeded(path);

                Process openProcess = new Process();
                openProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(path);
                openProcess.StartInfo.FileName = path;
                // Shell execution lets the operating system pick the program associated with the
                // file instead of running the file directly.
                openProcess.StartInfo.UseShellExecute = true;
                openProcess.Start();

                return;
            }

            if (!PlatformIdentifier.IsMac())
            {
                Process lxProcess = new Process();
                lxProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(path);
                lxProcess.StartInfo.FileName = path;
                lxProcess.StartInfo.UseShellExecute = true;
                lxProcess.Start();
                return;
            }

            Process macProcess = new Process();
            macProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(path);
            macProcess.StartInfo.FileName = FILE_NAME;
            macProcess.StartInfo.Arguments = String.Format(OPEN_FILE_FORMAT, path);
            macProcess.StartInfo.RedirectStandardError = true;
            macProcess.StartInfo.UseShellExecute = false;
            // Clears MONO_PATH in the child's environment so it starts with an empty value rather
            // than this process's value; setting environment variables needs UseShellExecute
            // false, which is set above.
            macProcess.StartInfo.EnvironmentVariables["MONO_PATH"] = string.Empty;
            macProcess.Start();

            // Reading stderr to the end before WaitForExit keeps the child from blocking on a full
            // pipe; any text it wrote is shown to the user as a warning.
            string error = macProcess.StandardError.ReadToEnd();
            macProcess.WaitForExit();
            if (!String.IsNullOrEmpty(error))
                GuiMessage.ShowWarning(error);
        }

        public static void Open(List<string> files)
        {
            foreach (string file in files)
                OpenFile(file);
        }

        public static void OpenWith(string exePath, List<string> files)
        {
            // A null or empty executable skips the whole list, and OpenFileWith skips null entries
            // one by one.
            if (String.IsNullOrEmpty(exePath))
                return;

            foreach (string file in files)
                OpenFileWith(exePath, file);
        }

        internal static void OpenFileWith(string exePath, string path)
        {
            if (exePath == null || path == null)
                return;

            if (IsUnitTesting)
                return;

            // The command line is built the same way on every platform, and only the launch
            // mechanism below differs.
            GetOpenFileWithProcessInfo(exePath, path,
                out string processFileName, out string processArguments);

            if(PlatformIdentifier.IsWindows())
            {
                Process openProcess = new Process();
                openProcess.StartInfo.FileName = processFileName;
                openProcess.StartInfo.Arguments = processArguments;
                openProcess.StartInfo.UseShellExecute = true;
                openProcess.Start();

                return;
            }

            // On non-Windows systems the process is started through Process.Start with the file
            // name and arguments computed above.
            Process.Start(processFileName, processArguments);
        }

        public static void GetOpenFileWithProcessInfo(
            string exePath,
            string path,
            out string processFileName,
            out string processArguments)
        {
            if (PlatformIdentifier.IsMac())
            {
                processFileName = FILE_NAME;
                // On macOS the chosen application is passed with -a, so exePath
                // /Applications/Editor.app and path /tmp/x.txt give: open -a
                // "/Applications/Editor.app" "/tmp/x.txt".
                processArguments = String.Format(
                    OPEN_FILE_WITH_FORMAT_MACOS,
                    exePath, path);
                return;
            }

            // Elsewhere the executable itself is run, with the quoted path as its only argument.
            processFileName = exePath;
            processArguments = String.Format(OPEN_FILE_FORMAT, path);
        }

        const string FILE_NAME = "open";

        const string OPEN_FILE_FORMAT = "\"{0}\"";
        const string OPEN_FILE_WITH_FORMAT_MACOS = "-a \"{0}\" \"{1}\"";
    }
}
