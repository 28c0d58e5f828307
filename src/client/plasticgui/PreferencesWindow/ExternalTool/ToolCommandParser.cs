/*
 * Splits a stored command line into program and arguments, and joins them back with the program
 * quoted. It also checks that a tool path exists through the IExistFile abstraction.
 */
using System.IO;

using Codice.Utils;

namespace PlasticGui.PreferencesWindow
{
    public static class ToolCommandParser
    {
        public interface IExistFile
        {
            bool ForPath(string path);
        }

        /// <summary>
        /// Example: `"/opt/my tool" -x` begins with a quote, so limit is that quote and offset is
        /// 1. The closing quote at index 13 gives Program `/opt/my tool` and Arguments `-x`.
        /// </summary>
        public static ToolCommand GetToolCommand(string args)
        {
            ToolCommand toolCommand = new ToolCommand();
            if (string.IsNullOrWhiteSpace(args))
                return toolCommand;

            args = args.Trim();

            char limit = ' ';
            int offset = 0;

            char startChar = GetStartChar(args);
            if (Escaped(startChar))
            {
                limit = startChar;
                offset = 1;
            }

            // The search starts at index 1 so an opening quote cannot end itself. With no
            // terminator, the whole trimmed text becomes Program, opening quote included.
            int finishCommandIndex = args.IndexOf(limit, 1);
            if (finishCommandIndex == -1)
            {
                toolCommand.Program = args;
                return toolCommand;
            }

            toolCommand.Program = args.Substring(
                offset, finishCommandIndex - offset).Trim();

            toolCommand.Arguments = args.Substring(
                finishCommandIndex + 1).Trim();
            return toolCommand;
        }

        /// <summary>
        /// Inverse of the parser: ("tool", "-x") gives `"tool" -x`, and empty options leave
        /// `"tool"`. An empty command yields an empty string whatever the options.
        /// </summary>
        public static string GetToolCommand(string command, string options)
        {
            if (string.IsNullOrEmpty(command))
                return string.Empty;

            return string.Format("\"{0}\" {1}", command, options).Trim();
        }

        /// <summary>
        /// Checks the path as given first; on any platform but Mac it also tries the name under
        /// /usr/bin.
        /// </summary>
        public static bool IsValidToolPath(IExistFile existFile, string command)
        {
            if (existFile.ForPath(command))
                return true;

            if (PlatformIdentifier.IsMac())
                return false;

            return existFile.ForPath(Path.Combine(USR_BIN_DIR, command));
        }

        static char GetStartChar(string args)
        {
            return args[0];
        }

        static bool Escaped(char c)
        {
            return c == '\"' || c == '\'';
        }

        private const string USR_BIN_DIR = "/usr/bin";
    }
}
