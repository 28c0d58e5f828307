/*
 * Works out which actions are enabled for a set of selected diff entries. BuildFromSelectedNodes
 * hands the list to ProcessSelection. ProcessSelection starts from defaults that depend on the
 * selection count, then walks every node and can only switch flags off, based on the node's change
 * category, whether it is a directory, its revision type and whether it is an xlink change. The
 * result then gates diff, history, revert, both undelete actions and copy path on
 * hasWorkspaceInfo. Open, save as and annotate are not gated that way.
 */
using System.Collections.Generic;

using Codice.Client.Commands;
using PlasticGui.Diff;
using Codice.CM.Common;
using Codice.CM.Common.Merge;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class SelectedDiffsGroupInfo
    {
        /// <summary>
        /// Copied straight from the number of selected nodes, including zero.
        /// </summary>
        public int SelectedItemsCount;

        public bool AllowOpenSelection;
        public bool AllowSaveAsSelection;
        public bool AllowDiffSelection;
        public bool AllowHistorySelection;
        public bool AllowRevertChangesSelection;
        public bool AllowUndeleteSelection;
        public bool AllowUndeleteToSpecifiedPathsSelection;
        public bool AllowAnnotateSelection;
        public bool AllowCopyFilePathSelection;

        /// <summary>
        /// Example: a single deleted text file with hasWorkspaceInfo false. ProcessSelection leaves
        /// undelete true, but the AND below turns it off, while annotate stays true because it
        /// ignores hasWorkspaceInfo.
        /// </summary>
        public static SelectedDiffsGroupInfo BuildFromSelectedNodes(
            List<ClientDiffInfo> selectedNodes,
            bool hasWorkspaceInfo)
        {
            bool allowOpenSelection;
            bool allowSaveAsSelection;
            bool allowDiffSelection;
            bool allowHistorySelection;
            bool allowRevertChangesSelection;
            bool allowUndeleteSelection;
            bool allowUndeleteToSpecifiedPathsSelection;
            bool allowAnnotateSelection;
            bool allowCopyFilePathSelection;

            ProcessSelection(
                selectedNodes,
                out allowOpenSelection,
                out allowSaveAsSelection,
                out allowDiffSelection,
                out allowHistorySelection,
                out allowRevertChangesSelection,
                out allowUndeleteSelection,
                out allowUndeleteToSpecifiedPathsSelection,
                out allowAnnotateSelection,
                out allowCopyFilePathSelection);

            return new SelectedDiffsGroupInfo()
                {
                    SelectedItemsCount = selectedNodes.Count,

                    AllowOpenSelection = allowOpenSelection,
                    AllowSaveAsSelection = allowSaveAsSelection,
                    AllowDiffSelection = allowDiffSelection && hasWorkspaceInfo,
                    AllowHistorySelection = allowHistorySelection && hasWorkspaceInfo,
                    AllowRevertChangesSelection = allowRevertChangesSelection && hasWorkspaceInfo,
                    AllowUndeleteSelection = allowUndeleteSelection && hasWorkspaceInfo,
                    AllowUndeleteToSpecifiedPathsSelection = allowUndeleteToSpecifiedPathsSelection && hasWorkspaceInfo,
                    AllowAnnotateSelection = allowAnnotateSelection,
                    AllowCopyFilePathSelection = allowCopyFilePathSelection && hasWorkspaceInfo
                };
        }

        static void ProcessSelection(
            List<ClientDiffInfo> selectedNodes,
            out bool allowOpenSelection,
            out bool allowSaveAsSelection,
            out bool allowDiffSelection,
            out bool allowHistorySelection,
            out bool allowRevertChangesSelection,
            out bool allowUndeleteSelection,
            out bool allowUndeleteToSpecifiedPathsSelection,
            out bool allowAnnotateSelection,
            out bool allowCopyFilePathSelection)
        {
            // Every out parameter must be assigned before returning, so an empty selection sets
            // them all to false and skips the loop.
            if (selectedNodes.Count == 0)
            {
                allowOpenSelection = false;
                allowSaveAsSelection = false;
                allowDiffSelection = false;
                allowHistorySelection = false;
                allowRevertChangesSelection = false;
                allowUndeleteSelection = false;
                allowUndeleteToSpecifiedPathsSelection = false;
                allowAnnotateSelection = false;
                allowCopyFilePathSelection = false;
                return;
            }

            // Count is at least 1 here, so open and copy path start true. Save as, diff, history
            // and annotate start true only for exactly one node, and a two-node selection can
            // never enable them because the loop below never sets a flag back to true.
            allowOpenSelection = selectedNodes.Count > 0;
            allowSaveAsSelection = selectedNodes.Count == 1;
            allowDiffSelection = selectedNodes.Count == 1;
            allowHistorySelection = selectedNodes.Count == 1;
            allowRevertChangesSelection = true;
            allowUndeleteSelection = true;
            allowUndeleteToSpecifiedPathsSelection = true;
            allowAnnotateSelection = selectedNodes.Count == 1;
            allowCopyFilePathSelection = selectedNodes.Count > 0;

            // Since each check only clears flags, a flag survives only if every node allows it,
            // and node order does not matter.
            foreach (ClientDiffInfo clientDiff in selectedNodes)
            {
                ChangeCategoryType type = GetCategoryType(clientDiff);

                // Open needs a text or binary revision, and the entry must not be in the Deleted
                // category.
                if (!IsOpenAvailableForDifference(clientDiff.DiffWithMount.Difference)
                    || type == ChangeCategoryType.Deleted)
                {
                    allowOpenSelection = false;
                }

                // Revert is kept only while every node is Changed or Unknown.
                if (type != ChangeCategoryType.Changed
                    && type != ChangeCategoryType.Unknown)
                {
                    allowRevertChangesSelection = false;
                }

                // Directories rule out save as, revert and diff for the whole selection.
                if (clientDiff.DiffWithMount.Difference.IsDirectory)
                {
                    allowSaveAsSelection = false;
                    allowRevertChangesSelection = false;
                    allowDiffSelection = false;
                }

                // Undelete needs every node to be Deleted. A selection mixing one deleted and one
                // changed file disables both undelete actions.
                if (type != ChangeCategoryType.Deleted)
                {
                    allowUndeleteSelection = false;
                    allowUndeleteToSpecifiedPathsSelection = false;
                }

                // Xlink changes disable history and annotate.
                if (clientDiff.DiffWithMount.Difference is DiffXlinkChanged)
                {
                    allowHistorySelection = false;
                    allowAnnotateSelection = false;
                }
            }
        }

        /// <summary>
        /// Assumes the node's parent is a ChangeCategory. Any other parent type makes the cast
        /// throw.
        /// </summary>
        static ChangeCategoryType GetCategoryType(ClientDiffInfo clientDiffInfo)
        {
            ChangeCategory changeCategory = (ChangeCategory)clientDiffInfo.GetParent();

            return changeCategory.Type;
        }

        static bool IsOpenAvailableForDifference(Difference diff)
        {
            // Without revision info there is nothing to open.
            if (diff.RevInfo == null)
                return false;

            return diff.RevInfo.Type == EnumRevisionType.Text
                || diff.RevInfo.Type == EnumRevisionType.Binary;
        }
    }
}
