using System;
using System.IO;
using log4net;

using Codice.CM.SemanticMerge;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public static class PrintSemanticMergeResult
    {
        public static void ToFile(string outputFile, SemanticMergeResult mergeResult)
        {
            if (string.IsNullOrEmpty(outputFile))
                return;

            // The merge counts as automatic exactly when no conflicts are left unsolved; the bool
            // is formatted as "True" or "False".
            int unsolvedConflictsCount = mergeResult.GetUnsolvedConflicts().Count;

            string isAutomatic = string.Format(
                "isAutomatic={0}",
                unsolvedConflictsCount == 0);

            string conflictCount = string.Format(
                "conflictCount={0}",
                mergeResult.Conflicts.Count);

            string manualConflictCount = string.Format(
                "manualConflictCount={0}",
                unsolvedConflictsCount);

            try
            {
                File.WriteAllText(
                    outputFile,
                    string.Format(
                        "tool=semantic:{0}:{1}:{2}",
                        isAutomatic,
                        conflictCount,
                        manualConflictCount));
            }
            catch (Exception ex)
            {
                // The message goes to the error log and the stack trace only to the debug log.
                mLog.ErrorFormat(
                    "Unable to write semantic merge result to file '{0}': {1}",
                    outputFile,
                    ex.Message);

                mLog.DebugFormat(
                    "Stack trace:{0}{1}",
                    Environment.NewLine,
                    ex.StackTrace);
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("PrintSemanticMergeResult");
    }
}
