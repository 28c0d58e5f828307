// Stand-in for the client core's external tool launcher (Codice.Client.BaseCommands): runs the diff tool that
// client.conf names for the file as a process of this machine, its @variables filled with the two sides of the diff.
// The product's own diff window ($internal_builtin_tool, $internal_tool) is not part of this project: without another
// tool named, the launch shows the GUI's "No diff tool defined" error.
using Codice.Client.Commands;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands
{
    static class DiffToolLauncher
    {
        internal static void Launch(DiffInfo diffInfo, bool bWaitForExit)
        {
            string tool = (diffInfo.Tool ?? string.Empty).Trim();

            if (tool.Length == 0 || tool.StartsWith("$internal"))
            {
                GuiMessage.ShowError("No diff tool defined");
                return;
            }

            char end = tool[0] == '"' || tool[0] == '\'' ? tool[0] : ' ';
            int start = end == ' ' ? 0 : 1;
            int programEnd = tool.IndexOf(end, 1);
            if (programEnd < 0)
                programEnd = tool.Length;

            ProcessExecutor.Execute(
                tool.Substring(start, programEnd - start),
                FillVariables(programEnd + 1 < tool.Length ? tool.Substring(programEnd + 1).Trim() : string.Empty,
                    diffInfo),
                bWaitForExit, false).Dispose();
        }

        static string FillVariables(string arguments, DiffInfo diffInfo)
        {
            return arguments
                .Replace("@sourcefile", diffInfo.Left.file)
                .Replace("@sourcesymbolic", diffInfo.Left.symbolicName)
                .Replace("@destinationfile", diffInfo.Right.file)
                .Replace("@destinationsymbolic", diffInfo.Right.symbolicName)
                .Replace("@filetype", diffInfo.Right.fileExt)
                .Replace("@comparationmethod", diffInfo.ComparisonMethod)
                .Replace("@fileencoding", diffInfo.Encoding);
        }
    }
}
