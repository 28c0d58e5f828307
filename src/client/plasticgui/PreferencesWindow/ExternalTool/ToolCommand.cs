/*
 * Mutable pair of a program path and an argument string, produced when
 * ToolCommandParser.GetToolCommand splits a command line.
 */
namespace PlasticGui.PreferencesWindow
{
    public class ToolCommand
    {
        private string mProgram;
        private string mArguments;

        public string Program
        {
            set { mProgram = value; }
            get { return mProgram; }
        }

        public string Arguments
        {
            set { mArguments = value; }
            get { return mArguments; }
        }

        /// <summary>
        /// Both fields start empty rather than null.
        /// </summary>
        public ToolCommand()
        {
            mProgram = string.Empty;
            mArguments = string.Empty;
        }
    }
}
