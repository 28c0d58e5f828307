/*
 * Starts an external tool process after filling its argument template by replacing object,
 * repository and workspace-path placeholders.
 */
using System.Diagnostics;

namespace PlasticGui.WorkspaceWindow.ExternalTools
{
    public static class LaunchExternalToolOperation
    {
        public static void Run(ExternalTool tool, string objectPath, string repSpec, string wkPath)
        {
            Process.Start(tool.Program, GetArguments(tool, objectPath, repSpec, wkPath));
        }

        internal static string GetArguments(ExternalTool tool, string objectPath, string repSpec, string wkPath)
        {
            // Each Replace changes every occurrence, in this order; "@object @wkpath" with a.cs
            // and c:/wk gives "a.cs c:/wk". A value that itself contains a later placeholder is
            // replaced as well.
            return tool.Arguments
                .Replace(OBJECT_PLACEHOLDER, objectPath)
                .Replace(REPOSITORY_PLACEHOLDER, repSpec)
                .Replace(WKPATH_PLACEHOLDER, wkPath);
        }

        const string OBJECT_PLACEHOLDER = "@object";
        const string REPOSITORY_PLACEHOLDER = "@repository";
        const string WKPATH_PLACEHOLDER = "@wkpath";
    }
}
