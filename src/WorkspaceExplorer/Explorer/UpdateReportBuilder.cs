/*
 * Turns update and configuration results into plain-text reports, and into a flat list of updated
 * workspace paths. Both report builders collect each category in its own StringBuilder, prefixing
 * every entry with a newline and a tab. They then place these under localized labels in one
 * formatted string, headed by a localized title and the current local time. Repository paths from
 * update differences are converted to workspace paths with the platform directory separator before
 * being written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using PlasticGui;

using Codice.Client.Common;
using Codice.Client.GameUI.Update;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Update.Partial;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer
{
    public static class UpdateReportBuilder
    {
        public static string BuildUpdateWorkspaceReport(
            List<OutOfDateItemsByMount> updateReport, string wkPath)
        {
            // A null report yields an empty string rather than a report made of headers only.
            if (updateReport == null)
                return string.Empty;

            StringBuilder changed = new StringBuilder();
            StringBuilder added = new StringBuilder();
            StringBuilder deleted = new StringBuilder();
            StringBuilder moved = new StringBuilder();

            foreach (OutOfDateItemsByMount outOfDateByMount in updateReport)
            {
                foreach (Difference diff in outOfDateByMount.Changed)
                {
                    // The newline comes before each entry, so the "Label:" line is followed by one
                    // indented entry per line, and an empty category leaves just the label.
                    changed.AppendLine();
                    changed.Append("\t");
                    changed.Append(GetWorkspacePath(diff.Path, wkPath));
                }

                foreach (Difference diff in outOfDateByMount.Added)
                {
                    added.AppendLine();
                    added.Append("\t");
                    added.Append(GetWorkspacePath(diff.Path, wkPath));
                }

                foreach (Difference diff in outOfDateByMount.Deleted)
                {
                    deleted.AppendLine();
                    deleted.Append("\t");
                    deleted.Append(GetWorkspacePath(diff.Path, wkPath));
                }

                // Each moved item is written as one localized from/to line that holds both the
                // source and destination workspace paths.
                foreach (DiffMoved diff in outOfDateByMount.Moved)
                {
                    moved.AppendLine();
                    moved.Append("\t");
                    moved.Append(string.Format(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.FromTo),
                        GetWorkspacePath(diff.SrcPath, wkPath),
                        GetWorkspacePath(diff.DstPath, wkPath)));
                }
            }

            // {0} is the newline; each category is followed by a blank line and the report ends
            // with three newlines. The time is DateTime.Now in its default string form for the
            // current culture.
            return string.Format(
                "=={1} at {2}=={0}{0}" +
                "{3}:{4}{0}{0}" +
                "{5}:{6}{0}{0}" +
                "{7}:{8}{0}{0}" +
                "{9}:{10}{0}{0}{0}",
                Environment.NewLine,
                PlasticLocalization.GetString(PlasticLocalization.Name.ReportUpdatedHeader),
                DateTime.Now,
                PlasticLocalization.GetString(PlasticLocalization.Name.ReportChanged),
                changed,
                PlasticLocalization.GetString(PlasticLocalization.Name.ReportAdded),
                added,
                PlasticLocalization.GetString(PlasticLocalization.Name.ReportDeleted),
                deleted,
                PlasticLocalization.GetString(PlasticLocalization.Name.ReportMoved),
                moved);
        }

        internal static string BuildApplyConfigurationReport(
            ConfigurationUpdatedItems updateReport)
        {
            if (updateReport == null)
                return string.Empty;

            StringBuilder loaded = new StringBuilder();
            StringBuilder unloaded = new StringBuilder();

            // Loaded and unloaded items are written as given, without path conversion.
            foreach (string item in updateReport.LoadedItems)
            {
                loaded.AppendLine();
                loaded.Append("\t");
                loaded.Append(item);
            }

            foreach (string item in updateReport.UnloadedItems)
            {
                unloaded.AppendLine();
                unloaded.Append("\t");
                unloaded.Append(item);
            }

            return string.Format(
                "=={1} at {2}=={0}{0}" +
                "{3}:{4}{0}{0}" +
                "{5}:{6}{0}{0}{0}",
                Environment.NewLine,
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfigurationAppliedHeader),
                DateTime.Now,
                PlasticLocalization.GetString(PlasticLocalization.Name.ReportLoaded),
                loaded,
                PlasticLocalization.GetString(PlasticLocalization.Name.ReportUnloaded),
                unloaded);
        }

        /// <summary>
        /// Expects a non-null report, unlike the builders above. For each mount it lists changed,
        /// then added, then deleted paths, leaves moved items out, and keeps duplicates across
        /// mounts.
        /// </summary>
        internal static List<string> GetUpdatedItemsFromReport(
            List<OutOfDateItemsByMount> updateReport, string wkPath)
        {
            List<string> result = new List<string>();

            foreach (OutOfDateItemsByMount outOfDateByMount in updateReport)
            {
                foreach (Difference diff in outOfDateByMount.Changed)
                {
                    result.Add(
                        GetWorkspacePath(diff.Path, wkPath));
                }

                foreach (Difference diff in outOfDateByMount.Added)
                {
                    result.Add(
                        GetWorkspacePath(diff.Path, wkPath));
                }

                foreach (Difference diff in outOfDateByMount.Deleted)
                {
                    result.Add(
                        GetWorkspacePath(diff.Path, wkPath));
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a repository path from a difference to its location under wkPath, using the local
        /// directory separator.
        /// </summary>
        static string GetWorkspacePath(string relativePath, string wkPath)
        {
            return WorkspacePath.GetWorkspacePathFromCmPath(
                wkPath, relativePath, Path.DirectorySeparatorChar);
        }
    }
}
