using System;
using System.IO;
using System.Text;

using log4net;

using Codice.CM.Common;
using Codice.CM.Client.Differences;
using Codice.Client.Common;
using Codice.CM.SemanticMerge;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public class External3WayMergeToolExecutor : I3WayMergeExecutor
    {
        /// <summary>
        /// mergeTool is the command template; null or empty is accepted here but rejected later
        /// with a configuration warning.
        /// </summary>
        public External3WayMergeToolExecutor(string mergeTool)
        {
            mMergeTool = mergeTool;
        }

        bool I3WayMergeExecutor.CheckIsValid()
        {
            return CheckValidMergeTool(mMergeTool);
        }

        bool I3WayMergeExecutor.Merge(
            string baseFile,
            string srcFile,
            string dstFile,
            string baseSymbolicName,
            string srcSymbolicName,
            string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod,
            string syntaxType,
            Encoding defaultEncoding,
            string resultFile,
            Encoding resultEncoding)
        {
            // Merge re-checks the tool itself, since callers such as FileMergeToolExecutor call
            // Merge without calling CheckIsValid first.
            if (!CheckValidMergeTool(mMergeTool)) return false;

            bool createdEmpty = false;
            bool resultFileModified = false;

            try
            {
                // An existing result file is left untouched; a missing one is created, and the
                // flag lets finally remove it if it stays unwritten.
                createdEmpty = CreateEmptyFileIfNeeded(resultFile);

                // The timestamp is taken after the empty file is created and before the tool runs,
                // so a later write is the only way to count as modified.
                DateTime fileModifiedTime = GetLastWriteTime(resultFile);

                MergeVariables variables = GetMergeVariables(
                    baseFile, srcFile, dstFile,
                    baseSymbolicName, srcSymbolicName, dstSymbolicName,
                    comparisonMethod, syntaxType, defaultEncoding,
                    resultFile, resultEncoding);

                int exitCode = ToolExecutor.ExecuteToolWaitForExit(mMergeTool, variables);

                // With no result path there is no file to inspect, so the exit code decides the
                // outcome.
                if (resultFile == null)
                    return IsMergeToolSuccessExitCode(mMergeTool, exitCode);

                // This is assigned before returning so that the finally block sees whether the
                // tool wrote the file.
                resultFileModified = HasModifiedResultFile(resultFile, fileModifiedTime);

                return resultFileModified;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Error executing external merge tool: {0} {1}", ex.Message, ex.StackTrace);
                string errorMessage = SemanticLocalization.GetString(SemanticLocalization.Name.ExecuteExternalToolError) + ex.Message;
                GuiMessage.ShowError(errorMessage);
                return false;
            }
            finally
            {
                //if output file wasn't modified and was created empty by us, delete it
                if (createdEmpty && !resultFileModified)
                    TextDumper.SafeDeleteFile(resultFile);
            }
        }

        /// <summary>
        /// Builds the name/value pairs that the tool command can reference; the comparison method
        /// is passed as its enum member name.
        /// </summary>
        static MergeVariables GetMergeVariables(
            string baseFile,
            string srcFile,
            string dstFile,
            string baseSymbolicName,
            string srcSymbolicName,
            string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod,
            string syntaxType,
            Encoding defaultEncoding,
            string resultFile,
            Encoding resultEncoding)
        {
            MergeVariables result = new MergeVariables();

            result.AddPair("filetype", syntaxType);
            result.AddPair("comparationmethod", comparisonMethod.ToString());
            result.AddPair("fileencoding", EncodingManager.GetTypeFromEncoding(defaultEncoding));
            result.AddPair("basefile", baseFile);
            result.AddPair("sourcefile", srcFile);
            result.AddPair("destinationfile", dstFile);
            result.AddPair("basesymbolic", baseSymbolicName);
            result.AddPair("sourcesymbolic", srcSymbolicName);
            result.AddPair("destinationsymbolic", dstSymbolicName);
            result.AddPair("resultencoding", EncodingManager.GetTypeFromEncoding(resultEncoding));
            result.AddPair("output", resultFile);
            
            return result;
        }

        /// <summary>
        /// A missing file yields DateTime.MinValue, so any real write time afterwards compares as
        /// newer.
        /// </summary>
        static DateTime GetLastWriteTime(string file)
        {
            if (!File.Exists(file))
                return DateTime.MinValue;

            return new FileInfo(file).LastWriteTime;
        }

        /// <summary>
        /// A null or empty command shows a warning asking the user to check the configuration; any
        /// non-empty string counts as valid.
        /// </summary>
        static bool CheckValidMergeTool(string mergeTool)
        {
            if (!string.IsNullOrEmpty(mergeTool))
                return true;

            GuiMessage.ShowWarning(SemanticLocalization.GetString(
                SemanticLocalization.Name.CheckConfigurationBeforeMerging));

            return false;
        }

        /// <summary>
        /// Returns true only when this call created the file; a null path or an existing file gives
        /// false, so nothing will be deleted later.
        /// </summary>
        static bool CreateEmptyFileIfNeeded(string resultFile)
        {
            if (resultFile == null)
                return false;

            if (File.Exists(resultFile))
                return false;

            if (!File.Exists(resultFile))
                File.Create(resultFile).Dispose();

            return true;
        }

        /// <summary>
        /// The check is strictly greater: a write time equal to the earlier one counts as not
        /// modified.
        /// </summary>
        static bool HasModifiedResultFile(
            string resultFile, DateTime timeBeforeExecute)
        {
            return GetLastWriteTime(resultFile).Ticks > timeBeforeExecute.Ticks;
        }

        /// <summary>
        /// Example: a program path ending in "MergeTool.exe" becomes "MergeTool", which matches
        /// case-insensitively; any other program returns false whatever its exit code.
        /// </summary>
        static bool IsMergeToolSuccessExitCode(string mergeTool, int exitCode)
        {
            ToolCommand toolCommand = ToolCommandParser.GetToolCommand(mergeTool);
            string programLocation = toolCommand.Program;
            string programTypeName = Path.GetFileNameWithoutExtension(programLocation);

            if (!programTypeName.Equals(FILEMERGE, StringComparison.OrdinalIgnoreCase))
                return false;

            return exitCode == FILEMERGE_SUCCESSEXITCODE;
        }

        const string FILEMERGE = "mergetool";
        const int FILEMERGE_SUCCESSEXITCODE = 0;

        /// <summary>
        /// Logs under the "ToolExecutor" logger name.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("ToolExecutor");

        string mMergeTool;
    }
}
