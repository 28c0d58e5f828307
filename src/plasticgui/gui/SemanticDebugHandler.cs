/*
 * Offers static entry points that run configured conflict resolution or write a conflicts report
 * from a SemanticToolInfo, plus helpers for debugging failures. GenerateDebugFiles copies each
 * contributor's base, source and destination files into a folder under the application path, named
 * by the log folder and merge id. It then writes an error file there with the merge id, the
 * exception message and the stack trace.
 */
using System;
using System.IO;
using System.Text;

using Codice.CM.SemanticMerge.Gui.Model;

namespace Codice.CM.SemanticMerge.Gui
{
    public class DebugHandler
    {
        public static void ResolveConflicts(
            SemanticToolInfo toolInfo,
            IAutomatic3WayMergeExecutor automaticMergeExecutor)
        {
            // The configurator is built from the tool info's AutomaticConflictResolution setting,
            // which decides the keep choice for each conflict.
            AutomaticConflictConfigurator automaticConflictConfigurator =
                new AutomaticConflictConfigurator(toolInfo.AutomaticConflictResolution);

            InteractiveConflictsResolver iresolver =
                new InteractiveConflictsResolver(
                    automaticConflictConfigurator,
                    toolInfo,
                    automaticMergeExecutor);

            iresolver.ResolveConflicts();
        }

        public static void PrintConflictsReport(SemanticToolInfo toolInfo, IAutomatic3WayMergeExecutor automaticMergeExecutor)
        {
             ConflictsReportPrinter printer = new ConflictsReportPrinter(toolInfo, automaticMergeExecutor);
             printer.Print();
        }

        /// <summary>
        /// Joins the arguments one per line, each followed by a newline.
        /// </summary>
        internal static string PrintArgs(string[] args)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string arg in args)
                sb.AppendLine(arg);

            return sb.ToString();
        }

        internal static void GenerateDebugFiles(SemanticToolInfo info, Exception ex)
        {
            string debugPath =
                Path.Combine(
                    Path.Combine(Config.GetAppPath(), info.LogFolderName),
                    info.MergeId);

            // Every contributor set is copied into the same folder under the same base, src and
            // dst names, so when extensions match, later copies overwrite earlier ones.
            foreach (ItemContributors contributors in info.ItemContributors)
            {
                CopyFile(contributors.Base.FileInfo.FileName, BASE, debugPath);
                CopyFile(contributors.Src.FileInfo.FileName, SRC, debugPath);
                CopyFile(contributors.Dst.FileInfo.FileName, DST, debugPath);
            }

            GenerateErrorLogFile(info, debugPath, ex);
        }

        static void CopyFile(string path, string resultFile, string dirPath)
        {
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);

            string fileExtension = Path.GetExtension(path);
            // The copy keeps the original extension, e.g. a .cs source file is saved as base.cs.
            resultFile += fileExtension == null ? string.Empty : fileExtension;

            File.Copy(path, Path.Combine(dirPath, resultFile), true);
        }

        static void GenerateErrorLogFile(SemanticToolInfo info, string dirPath, Exception ex)
        {
            string filePath = Path.Combine(dirPath, ERROR_FILE);
            // Passing false overwrites any existing error file instead of appending to it.
            using (var sw = new StreamWriter(filePath, false))
            {
                sw.WriteLine(info.MergeId);
                sw.WriteLine(ex.Message);
                sw.WriteLine(ex.StackTrace);
            }
        }

        const string BASE = "base";
        const string SRC = "src";
        const string DST = "dst";

        const string ERROR_FILE = "error.txt";
    }
}
