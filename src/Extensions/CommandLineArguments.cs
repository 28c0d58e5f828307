using System.Collections;
using System.Collections.Specialized;

namespace MergetoolGui
{
    public class CommandLineArguments
    {
        const string COMMENT_KEY_C = "-c";
        const string COMMENT_KEY_M = "-m";

        const char PATH_SEPARATOR = '/';

        /// <summary>
        ///  Parse the command line arguments of a program.
        /// </summary>
        /// <param name="arguments"> The string array returned by System.Environment.GetCommandLineArgs </param>
        /// <param name="firstArgumentToProcess"> Marks the first index to process on the arguments array </param>
        /// <returns> StringDictionary with the commands or an empty StringDictionary if no commands are present </returns>
        public static StringDictionary ParseCommands(string[] arguments, int firstArgumentToProcess)
        {
            // Keys keep their leading dash, so "-a=1" is stored under "-a".
            StringDictionary commands = new StringDictionary();

            // An empty array, or a start index past its end, yields an empty dictionary.
            if (arguments.Length == 0)
                return commands;

            bool bFoundComment = false; // Boolean to keep track if a comment was found on the last iteration
            string comment = string.Empty; // Stores the comment type

            ArrayList args = new ArrayList();

            for (int i = firstArgumentToProcess; i < arguments.Length; i++)
            {
                string argument = arguments[i];

                // Ignore empty arguments
                if (argument == string.Empty)
                    continue;

                // Comment keys take the next argument as their value
                else if (IsComment(argument))
                {
                    // A comment key given last adds nothing. A second comment key right after the
                    // first replaces it, because this test runs before bFoundComment is checked.
                    bFoundComment = true;
                    comment = argument;
                }

                // Process comments
                else if (bFoundComment)
                {
                    // Empty arguments are skipped earlier, so the value is the next non-empty
                    // argument. It is taken as is, even if it starts with a dash.
                    bFoundComment = false;
                    AddCommand(comment, argument, commands);
                    comment = string.Empty;
                }

                // Add commands to the dictionary if is not path
                else if (argument[0] == '-' && !IsPath(argument))
                {
                    // argument[0] cannot fail here, because empty arguments were skipped.
                    ParseSingleCommand(argument, commands);
                }

                // Collect the arguments that are not commands
                else
                {
                    args.Add(argument);
                }
            }
            
            return commands;
        }

        static void ParseSingleCommand(string s, StringDictionary commands)
        {
            // The split is on the first '=' only, so "-a=b=c" gives key "-a" with value "b=c".
            // "-a=" and "-a" both store an empty value.
            int index = s.IndexOf('=');
            if (index == -1)
            {
                AddCommand(s, string.Empty, commands);
            }
            else
            {
                string paramName = s.Substring(0, index);

                // parameter could have a value or be empty 
                if (s.Length > index + 1)
                {
                    AddCommand(paramName, s.Substring(index + 1), commands);
                }
                else
                    AddCommand(paramName, string.Empty, commands);
            }
        }

        static void AddCommand(string key, string arg, StringDictionary commands)
        {
            // StringDictionary keys are case-insensitive, so "-A" repeated as "-a" also throws.
            if (commands.ContainsKey(key))
            {
                throw new System.Exception(
                        MergetoolLocalization.GetString(MergetoolLocalization.Name.CommandLineArgumentRepeated, key));
            }

            commands.Add(key, arg);
        }

        static bool IsPath(string key)
        {
            // An argument whose second character is '/' counts as a path, so "-/x" is collected
            // rather than parsed.
            return key.Length > 1 && key[1] == PATH_SEPARATOR;
        }

        static bool IsComment(string key)
        {
            return key == COMMENT_KEY_M || key == COMMENT_KEY_C;
        }
    }
}
