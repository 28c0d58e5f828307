/*
 * Turns the current Branch Explorer selection into repository object details fetched from the
 * server. It reads draw objects from a shared BranchExplorerSelection and resolves them against a
 * repository spec. That spec can be swapped with UpdateRepositorySpec, so later calls query the
 * new repository. Only one kind is reported at a time, checked in the order branches, changesets,
 * labels, so a mixed selection yields just the first kind present.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using Codice.Client.BaseCommands.BranchExplorer;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public class BranchExplorerSelectedObjectResolver
    {
        RepositorySpec mRepSpec;
        readonly BranchExplorerSelection mSelectionHandler;

        public BranchExplorerSelectedObjectResolver(RepositorySpec repSpec, BranchExplorerSelection selection)
        {
            mRepSpec = repSpec;
            mSelectionHandler = selection;
        }

        public void UpdateRepositorySpec(RepositorySpec repSpec)
        {
            mRepSpec = repSpec;
        }

        /// <summary>
        /// Counts selected shapes, not resolved objects. For example, two label shapes where one
        /// carries three labels give 2 here but 4 entries from GetSelectedObjects. When the
        /// checkout changeset is among the selected changesets, HasSelectedChangesets is false, so
        /// changesets are skipped and labels are checked next.
        /// </summary>
        public int GetSelectedObjectsCount()
        {
            if (mSelectionHandler.HasSelectedBranches())
                return mSelectionHandler.GetSelectedBranchesCount();
            if (mSelectionHandler.HasSelectedChangesets())
                return mSelectionHandler.GetSelectedChangesetsCount();
            if (mSelectionHandler.HasSelectedLabels())
                return mSelectionHandler.GetSelectedLabelsCount();
            return 0;
        }

        /// <summary>
        /// Returns null, not an empty list, when none of the three kinds is selected. OfType also
        /// drops any null entries produced by the server lookups.
        /// </summary>
        internal IList<RepObjectInfo> GetSelectedObjects()
        {
            if (mSelectionHandler.HasSelectedBranches())
                return GetSelectedBranches().OfType<RepObjectInfo>().ToArray();

            if (mSelectionHandler.HasSelectedChangesets())
                return GetSelectedChangesets().OfType<RepObjectInfo>().ToArray();

            if (mSelectionHandler.HasSelectedLabels())
                return GetSelectedLabels().OfType<RepObjectInfo>().ToArray();

            return null;
        }

        /// <summary>
        /// Covers both the null and the empty result of GetSelectedObjects, so callers only test
        /// for null.
        /// </summary>
        public RepObjectInfo GetFirstSelectedObject()
        {
            IList<RepObjectInfo> selectedItems = GetSelectedObjects();
            if (selectedItems == null || selectedItems.Count == 0)
                return null;

            return selectedItems[0];
        }

        /// <summary>
        /// Each branch costs one server call, made with whichever repository spec is current at
        /// call time.
        /// </summary>
        public List<BranchInfo> GetSelectedBranches()
        {
            List<BranchInfo> results = new List<BranchInfo>();
            foreach (BranchDrawInfo branch in mSelectionHandler.GetSelectedBranches())
            {
                results.Add(Plastic.API.GetBranchInfo(mRepSpec, branch.Guid));
            }
            return results;
        }

        public List<ChangesetInfo> GetSelectedChangesets()
        {
            List<ChangesetInfo> results = new List<ChangesetInfo>();
            foreach (ChangesetDrawInfo changeset in mSelectionHandler.GetSelectedChangesets())
            {
                results.Add(Plastic.API.GetChangesetInfo(mRepSpec, changeset.Guid));
            }
            return results;
        }

        /// <summary>
        /// Every label on every selected label shape becomes its own entry, each with its own
        /// server call.
        /// </summary>
        internal List<MarkerExtendedInfo> GetSelectedLabels()
        {
            List<MarkerExtendedInfo> results = new List<MarkerExtendedInfo>();
            foreach (LabelDrawInfo label in mSelectionHandler.GetSelectedLabels())
            {
                foreach (long id in GetLabelsIds(label.Labels))
                {
                    results.Add(BranchExplorerObjectResolver.GetMarkerExtendedInfo(
                        label, Plastic.API.GetMarkerInfo(mRepSpec, id)));
                }
            }
            return results;
        }

        static List<long> GetLabelsIds(BrExLabel[] labels)
        {
            List<long> ids = new List<long>();
            foreach (BrExLabel label in labels)
                ids.Add(label.Id);
            return ids;
        }

    }
}
