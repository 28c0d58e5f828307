/*
 * Two public string fields, Program and Arguments, with no behaviour.
 */
namespace PlasticGui.WorkspaceWindow.ExternalTools
{
    public class ExternalTool
    {
        public string Program;
        public string Arguments;
    }
}
