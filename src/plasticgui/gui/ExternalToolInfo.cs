/*
 * Holds the description of one external tool: its kind, executable name, argument string and
 * installation paths, all set only in the constructor. CommandLineInfoParser joins ExecutableName
 * and Arguments into the default tool command.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge.Gui
{
    public class ExternalToolInfo
    {
        public ExternalTool ExternalTool { get; private set; }
        public string ExecutableName { get; private set; }
        public string Arguments { get; private set; }
        public List<string> InstallationPaths { get; private set; }

        public ExternalToolInfo(
            ExternalTool externalTool,
            string executableName,
            string arguments,
            List<string> installationPaths)
        {
            ExternalTool = externalTool;
            ExecutableName = executableName;
            Arguments = arguments;
            InstallationPaths = installationPaths;
        }

        public override string ToString()
        {
            // Shows only the tool kind; the executable, arguments and paths are left out.
            return "" + ExternalTool;
        }
    }
}
