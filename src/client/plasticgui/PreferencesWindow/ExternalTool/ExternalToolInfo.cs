/*
 * Immutable record pairing an ExternalTool value with its display name, executable and argument
 * template. ExternalToolInfoFactory creates one per tool and view type, and ToolDataView reads
 * ExecutableName and Arguments from it to show the built-in diff command.
 */
namespace PlasticGui.PreferencesWindow
{
    public class ExternalToolInfo
    {
        private ExternalTool mExternalTool;
        private string mName;
        private string mExecutableName;
        private string mArguments;

        public ExternalTool ExternalTool { get { return mExternalTool; } }
        public string Name { get { return mName; } }
        public string ExecutableName { get { return mExecutableName; } }
        public string Arguments { get { return mArguments; } }

        public ExternalToolInfo(
            ExternalTool externalTool,
            string name,
            string executableName,
            string arguments)
        {
            mExternalTool = externalTool;
            mName = name;
            mExecutableName = executableName;
            mArguments = arguments;
        }

        public override string ToString()
        {
            // Yields the enum member name, not the localized Name.
            return mExternalTool.ToString();
        }
    }
}
