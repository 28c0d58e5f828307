/*
 * Passes commands through a shared text file in the temp folder. Writers replace the whole file
 * with one line, and readers take the last line. The force-sync helpers build the argument line
 * for an organization, optionally narrowed to one workspace id.
 */
using System.IO;
using Codice.CM.Common;

namespace PlasticGui.CloudDrive
{
    public static class CommandFile
    {
        const string COMMAND_FILE_NAME = "unityclouddrive-command-file.txt";

        /// <summary>
        /// Returns the last line of the file, or an empty string if the file has no lines.
        /// FileShare.ReadWrite lets the read succeed while another process holds the file open for
        /// writing.
        /// </summary>
        public static string ReadCommand(string commandFile)
        {
            string cmd = string.Empty;

            using (StreamReader reader = new StreamReader(new FileStream(
                commandFile,
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    cmd = line;
                }
            }
            return cmd;
        }

        public static void WriteCommand(string commandFile, string args)
        {
            // FileMode.Create truncates any existing file, so the file only ever holds the latest
            // command.
            using (StreamWriter writer = new StreamWriter(new FileStream(
                commandFile,
                FileMode.Create,
                FileAccess.Write,
                FileShare.Read)))
            {
                writer.WriteLine(args);
            }
        }

        public static void RunForceSyncCommandForWorkspace(
            string commandFile,
            string organization,
            RepId repId)
        {
            // The organization is quoted and the workspace id is not. Example: organization
            // "myorg" gives --force-sync --organization="myorg" --workspace-id= followed by
            // repId's string form.
            WriteCommand(commandFile,
                "--force-sync --organization=\"" +
                organization +
                "\" --workspace-id=" +
                repId.ToString());
        }

        public static void RunForceSyncCommandForOrganization(
            string commandFile, string organization)
        {
            WriteCommand(commandFile,
                "--force-sync --organization=\"" +
                organization +
                "\"");
        }

        public static string GetCommandFilePath()
        {
            return Path.Combine(Path.GetTempPath(), COMMAND_FILE_NAME);
        }

        /// <summary>
        /// Wraps each argument in double quotes and joins them with spaces. Example: {"a b", "c"}
        /// gives "a b" "c". Null or empty input gives an empty string.
        /// </summary>
        public static string BuildQuotedArguments(string[] args)
        {
            if (args == null || args.Length == 0)
                return string.Empty;

            string[] argsQuoted = new string[args.Length];

            for (int argIndex = 0; argIndex < args.Length; argIndex++)
                argsQuoted[argIndex] = "\"" + args[argIndex] + "\"";

            return string.Join(" ", argsQuoted);
        }
    }
}
