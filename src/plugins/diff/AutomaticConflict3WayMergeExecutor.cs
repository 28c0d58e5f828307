/*
 * Solves one declaration conflict with a 3-way merge. Automatic3WayMergeExecutor is the in-process
 * executor that delegates to Automatic3WayMerge.Merge. TryGetResultText writes the base, source
 * and destination declaration texts to temporary files and runs the given executor on them. On
 * success it reads the merged text back; on failure or exception it returns false. The three input
 * files are deleted in every case.
 */
using System;

using Codice.LogWrapper;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Merge;

namespace Codice.CM.SemanticMerge
{
    public class Automatic3WayMergeExecutor : IAutomatic3WayMergeExecutor
    {
        bool IAutomatic3WayMergeExecutor.Execute3WayMerge(string basePath, string srcPath, string dstPath, string resultPath,
            ComparisonMethodTypes comparisonMethod)
        {
            return Automatic3WayMerge.Merge(basePath, srcPath, dstPath, resultPath, comparisonMethod);
        }
    }

    public static class AutomaticConflict3WayMergeExecutor
    {
         internal static bool TryGetResultText(
            Conflict conflict, bool bIgnoreFormatChanges, IAutomatic3WayMergeExecutor executor,
            out string resultText)
         {
             resultText = null;
             // Only DiffChanged diffs carry a base to merge against; any other diff type returns
             // false with resultText null.
             DiffChanged srcDiff = conflict.SrcDiff as DiffChanged;
             DiffChanged dstDiff = conflict.DstDiff as DiffChanged;
             if (srcDiff == null || dstDiff == null)
                return false;

             string baseTmpFile = null;
             string srcTmpFile = null;
             string dstTmpFile = null;

             try
             {
                 // The base text comes from the source diff's BaseDeclaration.
                 baseTmpFile = GetTextFile(srcDiff.BaseDeclaration);
                 srcTmpFile = GetTextFile(srcDiff.Declaration);
                 dstTmpFile = GetTextFile(dstDiff.Declaration);

                 // Only a path is generated here; the executor is expected to create the file.
                 string resultTmpFile = GetResultFileName();

                 // true maps to IgnoreEolWhitespace, false to RecognizeAll.
                 ComparisonMethodTypes comparisonMethod = bIgnoreFormatChanges ?
                        ComparisonMethodTypes.IgnoreEolWhitespace :
                        ComparisonMethodTypes.RecognizeAll;
                 if (!executor.Execute3WayMerge(baseTmpFile, srcTmpFile, dstTmpFile, resultTmpFile, comparisonMethod))
                 {
                     // The result file is not read or deleted here when the executor reports
                     // failure.
                     return false;
                 }

                 // The result file is removed as it is read, so only the inputs need cleanup in
                 // finally.
                 resultText = TextDumper.ReadAndDeleteTempFile(resultTmpFile);
                 return true;
             }
             catch (Exception ex)
             {
                 // Exceptions are logged and turned into false; resultText stays null.
                 mLog.ErrorFormat("Error executing merge tool to solve automatic conflict: {0} {1}", 
                    ex.Message, ex.StackTrace);
                 return false;
             }
             finally
             {
                 // The null checks skip files never created because an earlier dump threw.
                 if (baseTmpFile != null)
                     TextDumper.SafeDeleteFile(baseTmpFile);

                 if (srcTmpFile != null)
                     TextDumper.SafeDeleteFile(srcTmpFile);

                 if (dstTmpFile != null)
                     TextDumper.SafeDeleteFile(dstTmpFile);
             }
        }

        static string GetTextFile(Codice.Tree.Declaration declaration)
        {
            return TextDumper.DumpTextToTempFile(declaration.GetTextForMergeResolution(), DEFAULT_TMP_EXTENSION);
        }

        static string GetResultFileName()
        {
            return TmpFSHelper.GetTmpFilePathWithExtension(DEFAULT_TMP_EXTENSION);
        }

        const string DEFAULT_TMP_EXTENSION = ".tmp";
        /// <summary>
        /// Logs under the "ToolExecutor" logger name.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("ToolExecutor");
    }
}
