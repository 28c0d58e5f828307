/*
 * Splits a tool command line into program and arguments, and builds a quoted command from a tool
 * name and options. The tool is looked up either as given or under the application path. A tool
 * counts as found when the path, or the path plus .exe, exists as a file.
 */
using System;
using System.IO;

namespace Codice.CM.SemanticMerge
{
    public class ToolCommand
    {
        public string Program { get; set; }
        public string Arguments { get; set; }

        public ToolCommand()
        {
            Program = String.Empty;
            Arguments = String.Empty;
        }
    }

    public static class ToolCommandParser
    {
        const string EXECUTABLE_EXT = ".exe";

        public static ToolCommand GetToolCommand(string args)
        {
            ToolCommand result = new ToolCommand();

            // Empty, null or all-blank input gives a ToolCommand whose program and arguments are
            // both empty.
            if (args == String.Empty)
                return result;

            if (args == null)
                return result;

            args = args.Trim();

            if (args == String.Empty)
                return result;

            char delimiter = ' ';
            int charOffset = 0;
            
            char initialChar = GetStartChar(args);

            if (Escaped(initialChar))
            {
                delimiter = initialChar;
                charOffset = 1;
            }

            // The search starts at index 1 so that an opening quote is not taken as the closing
            // one. Example: "my tool" -a finds the closing quote at 8, giving program my tool and
            // arguments -a, while tool -a -b splits at the space at 4. With no second delimiter
            // the whole trimmed string becomes the program.
            int indexOfSecondEscaped = args.IndexOf(delimiter, 1);

            if (indexOfSecondEscaped == -1)
            {
                result.Program = args;
                return result;
            }

            result.Program = args.Substring(charOffset, indexOfSecondEscaped - charOffset).Trim();
            result.Arguments = args.Substring(indexOfSecondEscaped + 1).Trim();

            return result;
        }

        public static string GetToolCommand(string command, string options)
        {
            if (string.IsNullOrWhiteSpace(command))
                return null;

            string toolPath = GetToolPath(command);
            return string.Format("\"{0}\" {1}", toolPath, options);
        }

        public static bool IsValidToolPath(string command)
        {
            string toolPath = GetToolPath(command);
            return ToolPathExists(toolPath);
        }

        static string GetToolPath(string command)
        {
            if (ToolPathExists(command))
                return command;

            // Search default install location
            return Path.Combine(Config.GetAppPath(), command);
        }

        static bool ToolPathExists(string command)
        {
            return File.Exists(command)
                || File.Exists(command + EXECUTABLE_EXT);
        }

        static char GetStartChar(string args)
        {
            return args[0];
        }

        static bool Escaped(char c)
        {
            return c == '"' || c == '\'';
        }
    }
}
