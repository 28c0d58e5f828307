/*
 * Builds filter rules for workspace items and writes them to the current workspace's filter. It
 * also supplies the labels for the related context menu entries. Run generates rules from the
 * selected paths and asks the dialog to confirm them. It then adds or removes the rules the dialog
 * returns, not the generated array, and refreshes pending changes and the explorer view. The
 * ignore and hidden-changes label helpers offer the add label unless every path is already
 * filtered. The filter-by helpers preview the pattern for a single path, or fall back to a generic
 * label for several paths.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Items;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public static class AddFilesFilterPatternsOperation
    {
        /// <summary>
        /// Run calls Confirm with the generated rules and calls GetRules only after Confirm has
        /// returned true.
        /// </summary>
        public interface IConfirmFilterDialog
        {
            bool Confirm(string[] rules);
            string[] GetRules();
        }

        public static void Run(
            ViewHost viewHost,
            List<string> paths,
            FilterTypes type,
            FilterActions filterAction,
            FilterOperationType operation,
            WorkspaceInfo wkInfo,
            IConfirmFilterDialog confirmFilterDialog,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            string[] rules = FilterRulesGenerator.GenerateRules(
                 paths, wkInfo.ClientPath, filterAction, operation);

            // A cancelled dialog ends the run before anything is written or refreshed.
            if (!confirmFilterDialog.Confirm(rules))
                return;

            // Any operation other than Add is handled as removing the patterns.
            if (operation == FilterOperationType.Add)
            {
                // The rules come from the dialog rather than from the generated array, so what the
                // dialog hands back is what gets written.
                FilterWriter.AddPatterns(
                    confirmFilterDialog.GetRules(),
                    type,
                    FilterMode.CurrentWorkspace,
                    wkInfo);
            }
            else //remove from ignored
            {
                FilterWriter.RemovePatterns(
                    confirmFilterDialog.GetRules(),
                    type,
                    FilterMode.CurrentWorkspace,
                    wkInfo);
            }

            // The updater is optional; the explorer view is refreshed either way.
            if (pendingChangesUpdater != null)
                pendingChangesUpdater.Update(DateTime.Now);

            viewHost.RefreshView(ViewType.WorkspaceExplorerView);
        }

        /// <summary>
        /// The first path that is not ignored yields the add label. The remove label is returned
        /// only when every path is ignored, which includes an empty array.
        /// </summary>
        public static string GetAddToIgnoredMenuItemText(string[] paths)
        {
            IgnoredFilesFilter filter = FilterManager.Get().GetIgnoredFilter();

            foreach (string path in paths)
            {
                if (!filter.IsIgnored(path))
                    return
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.MenuAddToIgnoreList);
            }

            return
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MenuRemoveFromIgnoreList);
        }

        /// <summary>
        /// Same rule as the ignore label, checked against the hidden-changes filter: any path not
        /// yet hidden gives the add label.
        /// </summary>
        public static string GetAddToHiddenChangesMenuItemText(string[] paths)
        {
            HiddenChangesFilesFilter filter =
                FilterManager.Get().GetHiddenChangesFilter();

            foreach (string path in paths)
            {
                if (!filter.IsHiddenChanged(path))
                    return
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.MenuAddToHiddenChangesList);
            }

            return
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MenuRemoveFromHiddenChangesList);
        }

        /// <summary>
        /// For one path this returns the text after the last separator, e.g. "a/b/c.txt" gives
        /// "c.txt". With no separator, LastIndexOf gives -1, the +1 makes 0, and the whole path is
        /// returned.
        /// </summary>
        public static string GetAddToFilterByNameText(string[] paths)
        {
            if (paths.Length == 0)
                return string.Empty;

            if (paths.Length == 1)
            {
                string path = paths[0];

                int fileNameIndex = path.LastIndexOf(
                    PathHelper.GetDirectorySeparatorChar(path)) + 1;

                return path.Substring(fileNameIndex);
            }

            return PlasticLocalization.GetString(
                     PlasticLocalization.Name.UsingItemName);
        }

        /// <summary>
        /// One path gives "*" plus its extension, or empty text when it has none.
        /// </summary>
        public static string GetAddToFilterByExtensionText(string[] paths)
        {
            if (paths.Length == 0)
                return string.Empty;

            if (paths.Length == 1)
            {
                if (Path.HasExtension(paths[0]))
                    return "*" + Path.GetExtension(paths[0]);

                return string.Empty;
            }

            // For several paths, those without an extension are skipped. A second distinct
            // extension returns the generic label at once; otherwise the single shared extension
            // is used. For example, a.cs, b.cs and c give "*.cs", while a.cs and b.txt give the
            // generic label. The set uses the default string comparer, so ".cs" and ".CS" count as
            // different extensions.
            string itemExtension = string.Empty;
            HashSet<string> extensionSet = new HashSet<string>();

            foreach (string path in paths)
            {
                if (!Path.HasExtension(path))
                    continue;

                itemExtension = Path.GetExtension(path);
                extensionSet.Add(itemExtension);

                if (extensionSet.Count > 1)
                    return PlasticLocalization.GetString(
                            PlasticLocalization.Name.UsingItemExtension);
            }

            // Reached with empty text only when none of the paths had an extension.
            if (string.IsNullOrEmpty(itemExtension))
                return string.Empty;

            return "*" + itemExtension;
        }

        /// <summary>
        /// One path becomes workspace-relative, with every backslash turned into "/" and a "/"
        /// prepended. More than one path gives the generic full-path label.
        /// </summary>
        public static string GetAddToFilterByPathText(
            string[] paths, WorkspaceInfo wkInfo)
        {
            if (paths.Length == 0)
                return string.Empty;

            if (paths.Length == 1)
            {
                string workspaceRelativePath =
                    WorkspacePath.GetWorkspaceRelativePath(wkInfo.ClientPath, paths[0]);

                return string.Format("{0}{1}", "/", workspaceRelativePath.Replace("\\", "/"));
            }

            return PlasticLocalization.GetString(
                     PlasticLocalization.Name.UsingItemFullPath);
        }
    }
}
