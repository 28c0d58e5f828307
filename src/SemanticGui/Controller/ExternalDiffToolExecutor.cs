/*
 * Implements IDifferencesExecutor by running a user-configured external diff tool command through
 * ToolExecutor. File paths, symbolic names, syntax type, comparison method and encoding are passed
 * as named variables. Both launch paths check that a tool is configured and report failures to the
 * log and the user. They delete the compared files only when the caller asks for cleanup: the
 * non-waiting path leaves deletion to the callback given to ToolExecutor, and the waiting path
 * deletes in a finally block.
 */
using System;
using System.Text;

using log4net;

using Codice.Client.Common;
using Codice.CM.Client.Differences;
using Codice.CM.SemanticMerge.Gui.Model;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public class ExternalDiffToolExecutor : IDifferencesExecutor
    {
        public ExternalDiffToolExecutor(string diffTool)
        {
            mDiffTool = diffTool;
        }

        bool IDifferencesExecutor.CheckIsValid()
        {
            throw new NotSupportedException();
        }

        bool IDifferencesExecutor.ShowDifferences(
            string srcFile, string dstFile,
            string srcSymbolicName, string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod, string syntaxType,
            Encoding defaultEncoding, bool bCleanUpFile)
        {
            // With no tool configured, the files are still cleaned up here, because no later step
            // will do it.
            if (!CheckValidDiffTool(mDiffTool))
            {
                Cleanup(srcFile, dstFile, bCleanUpFile);
                return false;
            }

            try
            {
                DiffVariables diffVariables = GetDiffVariables(
                    srcFile, dstFile, srcSymbolicName, dstSymbolicName,
                    comparisonMethod, syntaxType, defaultEncoding);

                // On success this method does not delete the files; cleanup runs through the
                // delegate given to ToolExecutor.ExecuteTool.
                ToolExecutor.ExecuteTool(mDiffTool, diffVariables, delegate {
                    Cleanup(srcFile, dstFile, bCleanUpFile);
                });
                return true;
            }
            catch(Exception e)
            {
                ShowError(e);

                Cleanup(srcFile, dstFile, bCleanUpFile);
                return false;
            }
        }

        bool IDifferencesExecutor.ShowDifferencesWaitForExit(
                string srcFile, string dstFile,
                string srcSymbolicName, string dstSymbolicName,
                ComparisonMethodTypes comparisonMethod, string syntaxType,
                Encoding defaultEncoding, bool bCleanUpFile)
        {
            // The finally block cleans up on every exit: an invalid tool, success after the tool
            // exits, or an exception.
            try
            {
                if (!CheckValidDiffTool(mDiffTool))
                    return false;

                DiffVariables diffVariables = GetDiffVariables(
                    srcFile, dstFile, srcSymbolicName, dstSymbolicName,
                    comparisonMethod, syntaxType, defaultEncoding);

                ToolExecutor.ExecuteToolWaitForExit(mDiffTool, diffVariables);

                return true;
            }
            catch(Exception e)
            {
                ShowError(e);
                return false;
            }
            finally
            {
                Cleanup(srcFile, dstFile, bCleanUpFile);
            }
        }

        static DiffVariables GetDiffVariables(
            string srcFile, string dstFile,
            string srcSymbolicName, string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod, string syntaxType,
            Encoding defaultEncoding)
        {
            // Each value is added under a fixed key. The encoding goes in as the name
            // EncodingManager gives it, and the comparison method as its enum name.
            MergeVariables variables = new MergeVariables();
            variables.AddPair("filetype", syntaxType);
            variables.AddPair("comparationmethod", comparisonMethod.ToString());
            variables.AddPair("fileencoding", EncodingManager.GetTypeFromEncoding(defaultEncoding));
            variables.AddPair("sourcefile", srcFile);
            variables.AddPair("destinationfile", dstFile);
            variables.AddPair("sourcesymbolic", srcSymbolicName);
            variables.AddPair("destinationsymbolic", dstSymbolicName);
            return variables;
        }

        /// <summary>
        /// Null or empty means no tool is configured and shows a localized warning; a
        /// whitespace-only value is accepted as a tool.
        /// </summary>
        static bool CheckValidDiffTool(string diffTool)
        {
            if (!string.IsNullOrEmpty(diffTool))
                return true;

            GuiMessage.ShowWarning(
                SemanticLocalization.GetString(
                    SemanticLocalization.Name.MissingDiffToolText));
            return false;
        }

        /// <summary>
        /// The message is logged as an error and the stack trace only at debug level, then shown to
        /// the user after a localized prefix.
        /// </summary>
        static void ShowError(Exception e)
        {
            mLog.ErrorFormat("Error executing external diff tool: {0}", e.Message);
            mLog.Debug(e.StackTrace);
            GuiMessage.ShowError(SemanticLocalization.GetString(SemanticLocalization.Name.DifftoolNotLaunchMsg) + e.Message);
        }

        /// <summary>
        /// Callers that pass false keep their files, as FileDiffToolExecutor does with the real
        /// input files.
        /// </summary>
        static void Cleanup(
            string srcFile, string dstFile, bool bCleanUpFile)
        {
            if (!bCleanUpFile)
                return;

            TextDumper.SafeDeleteFile(srcFile);
            TextDumper.SafeDeleteFile(dstFile);
        }

        protected SemanticToolInfo mToolInfo;
        string mDiffTool;

        private static readonly ILog mLog = LogManager.GetLogger("ToolExecutor");
    }
}
