/*
 * Summarizes a list of selected search results into a count and any/every flags for the menu
 * updater. Build evaluates each flag with LINQ over the whole list. The checked-out and checked-in
 * tests also ask the API whether each path is copied or moved. Private nodes, and results with no
 * node or no revision, count as neither checked out, checked in nor changed.
 */
using System.Linq;
using System.Collections.Generic;

using Codice.CM.Common;

using PlasticGui;
using PlasticGui.WorkspaceWindow.Items;
using Codice.Client.Common.GameUI;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    public class SelectedSearchResultsInfo
    {
        public int SelectedCount;

        public bool IsAnyPrivateSelected;

        public bool IsAnyDirectorySelected;
        public bool IsDirectoryEverySelected;

        public bool IsCheckedinEverySelected;

        public bool IsAnyCheckedoutSelected;

        public bool IsAnyChangedSelected;

        public bool IsCheckedoutEverySelected;

        /// <summary>
        /// On an empty list every All flag is true and every Any flag is false. SelectedCount of 0
        /// is what lets callers stop before relying on them.
        /// </summary>
        public static SelectedSearchResultsInfo Build(
            WorkspaceInfo wkInfo, List<ConfigurationTreeSearchResult> searchResults)
        {
            SelectedSearchResultsInfo info = new SelectedSearchResultsInfo();

            info.SelectedCount = searchResults.Count;

            info.IsAnyDirectorySelected = searchResults
                .Any(theResult => theResult.IsDirectory);

            info.IsDirectoryEverySelected = searchResults
                .All(theResult => theResult.IsDirectory);

            info.IsAnyPrivateSelected = searchResults
                .Any(theResult => theResult.Node is PrivateConfigurationTreeNode);

            // Any and All call IsCheckedOut separately, so the copy/move API query can run more
            // than once per result.
            info.IsAnyCheckedoutSelected = searchResults
                .Any(theResult => IsCheckedOut(wkInfo, theResult));

            info.IsCheckedoutEverySelected = searchResults
                .All(theResult => IsCheckedOut(wkInfo, theResult));

            info.IsCheckedinEverySelected = searchResults
                .All(theResult => IsCheckedIn(wkInfo, theResult));

            info.IsAnyChangedSelected = searchResults
                .Any(theResult => IsChanged(theResult));

            return info;
        }

        /// <summary>
        /// A result counts as checked out when its revision is marked checked out, or when the API
        /// reports its path as copied or moved.
        /// </summary>
        static bool IsCheckedOut(
            WorkspaceInfo wkInfo, ConfigurationTreeSearchResult searchResult)
        {
            ConfigurationTreeNode node = searchResult.Node;

            if (node == null ||
                node is PrivateConfigurationTreeNode)
                return false;

            bool bIsMoved;
            // The copy/move query runs before the revision check, so it is made even for nodes
            // that then return false.
            bool bIsCopied = PlasticGui.Plastic.API.IsCopied(wkInfo, searchResult.FullPath, out bIsMoved);

            if (node.RevInfo == null)
                return false;

            return node.RevInfo.CheckedOut || bIsCopied || bIsMoved;
        }

        static bool IsCheckedIn(
            WorkspaceInfo wkInfo, ConfigurationTreeSearchResult searchResult)
        {
            ConfigurationTreeNode node = searchResult.Node;

            if (node == null ||
                node is PrivateConfigurationTreeNode)
                return false;

            // A checked-out revision is never checked in. Directories with a revision count as
            // checked in without the copy/move query.
            if (node.RevInfo == null || node.RevInfo.CheckedOut)
                return false;

            if (node.IsDirectory)
                return true;

            bool bIsMoved;
            // A file is checked in only when it is neither copied nor moved, so a moved file
            // counts as checked out rather than checked in.
            return !PlasticGui.Plastic.API.IsCopied(wkInfo, searchResult.FullPath, out bIsMoved) && !bIsMoved;
        }

        static bool IsChanged(ConfigurationTreeSearchResult searchResult)
        {
            ConfigurationTreeNode node = searchResult.Node;

            if (node == null ||
                node is PrivateConfigurationTreeNode)
                return false;

            // Directories and checked-out revisions never count as changed. For other results,
            // only the Changed icon flag decides.
            if (node.RevInfo == null || node.RevInfo.CheckedOut || node.IsDirectory)
                return false;

            return searchResult.IconImageFlags.HasFlag(Codice.ThemeImages.ItemIconImageType.Changed);
        }
    }
}
