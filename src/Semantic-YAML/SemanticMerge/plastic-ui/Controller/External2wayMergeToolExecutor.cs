/*
 * Runs a user-configured external program as a two-way merge tool. It first requires a non-empty
 * tool string, then passes the files, symbolic names, comparison method, syntax type and both
 * encodings to the tool as named variables and waits for it to exit. The merge counts as
 * successful only if the result file's last write time moved forward. A result file that was
 * created empty here is deleted afterwards unless the tool wrote to it. Exceptions are logged,
 * shown to the user and reported as false.
 */
using System;
using log4net;

using Codice.CM.SemanticMerge;
using Codice.Client.Common;
using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public class External2WayMergeToolExecutor : I2WayMergeExecutor
    {
        public External2WayMergeToolExecutor(
            string mergeTool)
        {
            mMergeTool = mergeTool;
        }

        /// <summary>
        /// An empty tool string also shows a warning to the user, as a side effect of
        /// CheckValidMergeTool.
        /// </summary>
        bool I2WayMergeExecutor.CheckIsValid()
        {
            return CheckValidMergeTool(mMergeTool);
        }

        bool I2WayMergeExecutor.Merge(
            string srcFile,
            string dstFile,
            string srcSymbolicName,
            string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod,
            string syntaxType,
            System.Text.Encoding defaultEncoding,
            string resultFile,
            System.Text.Encoding resultEncoding)
        {
            // Checked again here, so calling Merge without a prior CheckIsValid still warns and
            // returns false for an empty tool.
            if (!CheckValidMergeTool(mMergeTool))
                return false;

            // Both flags are declared outside the try block so that the finally block can decide
            // whether to clean up.
            bool creatingEmptyFile = false;
            bool hasModifiedResultFile = false;

            try
            {
                // The merge tools sometimes fail when result file
                // doesn't exist, so create an empty one in this case.
                creatingEmptyFile = CreateEmptyFileIfNeeded(resultFile);

                // The baseline is taken after the empty file is created, so creating that file
                // does not itself count as a modification.
                DateTime timeBeforeExecute = GetLastWriteTime(resultFile);

                MergeVariables mergeVariables = GetMergeVariables(
                    srcFile, dstFile, srcSymbolicName, dstSymbolicName,
                    comparisonMethod, syntaxType, defaultEncoding,
                    resultFile, resultEncoding);

                ToolExecutor.ExecuteToolWaitForExit(mMergeTool, mergeVariables);

                // Success is judged only by the write time advancing. A tool that exits but leaves
                // the file untouched yields false.
                hasModifiedResultFile = HasModifiedResultFile(
                    resultFile, timeBeforeExecute);

                return hasModifiedResultFile;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Error executing external 2-way merge tool: {0} {1}", ex.Message, ex.StackTrace);

                string message = SemanticLocalization.GetString(SemanticLocalization.Name.ExecuteExternalToolErrorMessage) + ex.Message;

                GuiMessage.ShowError(message);
                return false;
            }
            finally
            {
                // Only a file created by this call is removed, and only when nothing was written
                // to it. A result file that existed beforehand is never deleted here.
                if (creatingEmptyFile && !hasModifiedResultFile)
                {
                    TextDumper.SafeDeleteFile(resultFile);
                }
            }
        }

        /// <summary>
        /// Builds the name/value pairs handed to ToolExecutor. Both encodings are converted with
        /// EncodingManager.GetTypeFromEncoding, and the comparison method is passed as its enum
        /// name.
        /// </summary>
        static MergeVariables GetMergeVariables(
            string srcFile,
            string dstFile,
            string srcSymbolicName,
            string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod,
            string syntaxType,
            System.Text.Encoding defaultEncoding,
            string resultFile,
            System.Text.Encoding resultEncoding)
        {
            MergeVariables mergeVariables = new MergeVariables();

            mergeVariables.AddPair("filetype", syntaxType);
            mergeVariables.AddPair("comparationmethod", comparisonMethod.ToString());
            mergeVariables.AddPair("fileencoding", EncodingManager.GetTypeFromEncoding(defaultEncoding));
            mergeVariables.AddPair("sourcefile", srcFile);
            mergeVariables.AddPair("destinationfile", dstFile);
            mergeVariables.AddPair("sourcesymbolic", srcSymbolicName);
            mergeVariables.AddPair("destinationsymbolic", dstSymbolicName);
            mergeVariables.AddPair("resultencoding", EncodingManager.GetTypeFromEncoding(resultEncoding));
            mergeVariables.AddPair("output", resultFile);
            return mergeVariables;
        }

        static bool CheckValidMergeTool(string mergeTool)
        {
            if (!string.IsNullOrEmpty(mergeTool))
                return true;

            GuiMessage.ShowWarning(SemanticLocalization.GetString(SemanticLocalization.Name.EmptyExternalToolMessage));
            return false;
        }

        /// <summary>
        /// Returns true only when it created the file. A null path or an existing file returns
        /// false, so the caller never deletes a file it did not create.
        /// </summary>
        static bool CreateEmptyFileIfNeeded(string resultFile)
        {
            if (resultFile == null)
                return false;

            if (System.IO.File.Exists(resultFile))
                return false;

            // The stream returned by File.Create is disposed at once, so no handle stays open
            // while the tool runs.
            using (System.IO.File.Create(resultFile)) { }

            return true;
        }

        /// <summary>
        /// A missing file yields DateTime.MinValue. A result file that first appears during
        /// execution therefore compares as modified.
        /// </summary>
        static DateTime GetLastWriteTime(string file)
        {
            if (!System.IO.File.Exists(file))
                return DateTime.MinValue;

            return new System.IO.FileInfo(file).LastWriteTime;
        }

        static bool HasModifiedResultFile(string resultFile, DateTime timeBeforeExecute)
        {
            // The comparison is strict. For example, if the tool does not touch a file whose
            // timestamp is T, then T > T is false and no modification is reported.
            return GetLastWriteTime(resultFile).Ticks > timeBeforeExecute.Ticks;
        }

        string mMergeTool;

        static readonly ILog mLog = LogManager.GetLogger("ToolExecutor");
    }
}
