/*
 * Performs a 3-way merge by launching an external command-line merge tool in automatic, silent
 * mode and waiting for it to exit. Build picks the tool executable and fixes the command template.
 * Execute3WayMerge fills the placeholders with the four file paths and the comparison method.
 * Success means exit code 0.
 */
using System.IO;

using Codice.Utils;

using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge
{
    public class AutomaticExternal3WayMergeToolExecutor : IAutomatic3WayMergeExecutor
    {
        /// <summary>
        /// Private, so instances come only from Build.
        /// </summary>
        private AutomaticExternal3WayMergeToolExecutor(string tool)
        {
            mTool = tool;
        }

        public static AutomaticExternal3WayMergeToolExecutor Build()
        {
            return new AutomaticExternal3WayMergeToolExecutor(GetDefaultToolCommand());
        }

        bool IAutomatic3WayMergeExecutor.Execute3WayMerge(string basePath, string srcPath, string dstPath, string resultPath,
            ComparisonMethodTypes comparisonMethod)
        {
            MergeVariables variables = new MergeVariables();
            // Each key corresponds to an @-prefixed placeholder in
            // DEFAULT_MERGETOOL_AUTOMATIC_EXEC.
            variables.AddPair("basefile", basePath);
            variables.AddPair("sourcefile", srcPath);
            variables.AddPair("destinationfile", dstPath);
            variables.AddPair("output", resultPath);
            // The enum's name is passed, for example "RecognizeAll".
            variables.AddPair("comparationmethod", comparisonMethod.ToString());

            // Blocks until the tool exits.
            int result = ToolExecutor.ExecuteToolWaitForExit(mTool, variables);

            return result == SUCCESS_EXIT_CODE;
        }

        static string GetDefaultToolCommand()
        {
            string appPath = Config.GetAppPath(); 
            string exePath = Path.Combine(appPath, DEFAULT_MERGETOOL);
            // The check adds ".exe", but the command keeps the path without it. If the file is not
            // next to the application, only the bare tool name is used.
            if (!File.Exists(exePath + ".exe"))
                exePath = DEFAULT_MERGETOOL;
            // Example: with app path P, the command starts with "P/plasticx" in quotes, followed
            // by the xmerge arguments with the placeholders still in place.
            return string.Format(
                "\"{0}\" {1}",
                exePath, DEFAULT_MERGETOOL_AUTOMATIC_EXEC);
        }

        string mTool;

        private const string DEFAULT_MERGETOOL_AUTOMATIC_EXEC = " xmerge " +
            "-b=\"@basefile\" " +
            "-s=\"@sourcefile\" " +
            "-d=\"@destinationfile\" " +
            "-r=\"@output\" " +
            "-i=\"@comparationmethod\" --automatic --silent";

        private const string DEFAULT_MERGETOOL = "plasticx";

        private const int SUCCESS_EXIT_CODE = 0;
    }
}
