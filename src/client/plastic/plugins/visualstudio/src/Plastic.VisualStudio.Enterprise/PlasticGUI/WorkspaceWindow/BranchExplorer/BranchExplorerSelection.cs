/*
 * Keeps the Branch Explorer's selected shapes in four lists, one per kind (branches, changesets,
 * labels, merge links), and keeps each shape's IsSelected flag and drawing in step with them.
 * SelectShape handles clicks: selecting one kind clears the other kinds, and with multi-selection
 * a click toggles a shape within its own kind. A merge link always replaces the whole selection.
 * UpdateSelectedShapes replaces the lists wholesale from a given set and can leave several kinds
 * selected at once. After either call, the focus listener gets the single selected draw object, or
 * null when zero or several shapes are selected.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.Layout;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public class BranchExplorerSelection
    {
        /// <summary>
        /// Notified at the end of every SelectShape and UpdateSelectedShapes call; other methods do
        /// not notify it.
        /// </summary>
        readonly IBranchExplorerFocusListener mFocusListener;

        /// <summary>
        /// Each list holds shapes of one ShapeType only. The getters cast DrawInfo to the type
        /// matching the list, so a shape of another type there would throw InvalidCastException.
        /// </summary>
        List<IVirtualShape> mSelectedBranches = new List<IVirtualShape>();
        List<IVirtualShape> mSelectedChangesets = new List<IVirtualShape>();
        List<IVirtualShape> mSelectedLabels = new List<IVirtualShape>();
        List<IVirtualShape> mSelectedLinks = new List<IVirtualShape>();

        public BranchExplorerSelection(IBranchExplorerFocusListener objectFocusListener)
        {
            mFocusListener = objectFocusListener;
        }

        public bool HasSelectedBranches()
        {
            return mSelectedBranches.Count > 0;
        }

        /// <summary>
        /// Returns false when nothing is selected, and also when any selected changeset is the
        /// checkout changeset. A selection that includes the checkout changeset is therefore not
        /// reported as a plain changeset selection; IsCheckoutChangesetSelected covers the case
        /// where it is the only one.
        /// </summary>
        public bool HasSelectedChangesets()
        {
            if (mSelectedChangesets.Count == 0)
                return false;

            foreach (IVirtualShape selectedChangeset in mSelectedChangesets)
            {
                ChangesetDrawInfo changesetInfo = (ChangesetDrawInfo)selectedChangeset.DrawInfo;

                if (changesetInfo.IsCheckoutChangeset)
                    return false;
            }

            return true;
        }

        public bool HasSelectedLabels()
        {
            return mSelectedLabels.Count > 0;
        }

        public bool HasSelectedLinks()
        {
            return mSelectedLinks.Count > 0;
        }

        /// <summary>
        /// True only when exactly one changeset is selected and it is the checkout changeset; a
        /// checkout among several changesets gives false.
        /// </summary>
        public bool IsCheckoutChangesetSelected()
        {
            if (mSelectedChangesets.Count != 1)
                return false;

            ChangesetDrawInfo changesetInfo = (ChangesetDrawInfo)mSelectedChangesets[0].DrawInfo;
            return changesetInfo.IsCheckoutChangeset;
        }

        public int GetSelectedBranchesCount()
        {
            return mSelectedBranches.Count;
        }

        public int GetSelectedChangesetsCount()
        {
            return mSelectedChangesets.Count;
        }

        public int GetSelectedLabelsCount()
        {
            return mSelectedLabels.Count;
        }

        public int GetSelectedLinksCount()
        {
            return mSelectedLinks.Count;
        }

        /// <summary>
        /// Sums all four kinds, whereas the resolver's count reports a single kind.
        /// </summary>
        public int GetSelectedObjectsCount()
        {
            return mSelectedBranches.Count + mSelectedChangesets.Count +
                mSelectedLabels.Count + mSelectedLinks.Count;
        }

        /// <summary>
        /// Returns the first selected object of the highest-priority kind present, checked as
        /// branches, a lone checkout changeset, changesets without the checkout, labels, then
        /// links. For example, two changesets where one is the checkout fail both changeset checks,
        /// so with no labels or links selected the result is null.
        /// </summary>
        public ObjectDrawInfo GetSingleSelectedObject()
        {
            if (HasSelectedBranches())
                return GetSelectedBranches()[0];

            if (IsCheckoutChangesetSelected())
                return GetSelectedChangesets()[0];

            if (HasSelectedChangesets())
                return GetSelectedChangesets()[0];

            if (HasSelectedLabels())
                return GetSelectedLabels()[0];

            if (HasSelectedLinks())
                return GetSelectedLinks()[0];

            return null;
        }

        public List<BranchDrawInfo> GetSelectedBranches()
        {
            List<BranchDrawInfo> selectedBranches = new List<BranchDrawInfo>();
            foreach (IVirtualShape branchShape in mSelectedBranches)
                selectedBranches.Add((BranchDrawInfo)branchShape.DrawInfo);
            return selectedBranches;
        }

        public List<ChangesetDrawInfo> GetSelectedChangesets()
        {
            List<ChangesetDrawInfo> selectedChangesets = new List<ChangesetDrawInfo>();
            foreach (IVirtualShape changesetShape in mSelectedChangesets)
                selectedChangesets.Add((ChangesetDrawInfo)changesetShape.DrawInfo);
            return selectedChangesets;
        }

        public List<LabelDrawInfo> GetSelectedLabels()
        {
            List<LabelDrawInfo> selectedLabels = new List<LabelDrawInfo>();
            foreach (IVirtualShape labelShape in mSelectedLabels)
                selectedLabels.Add((LabelDrawInfo)labelShape.DrawInfo);
            return selectedLabels;
        }

        public List<LinkDrawInfo> GetSelectedLinks()
        {
            List<LinkDrawInfo> selectedLinks = new List<LinkDrawInfo>();
            foreach (IVirtualShape mergeLink in mSelectedLinks)
                selectedLinks.Add((LinkDrawInfo)mergeLink.DrawInfo);
            return selectedLinks;
        }

        /// <summary>
        /// Concatenates branches, changesets, labels and links in that order. The focus
        /// notification reads index 0 only when the total is exactly 1.
        /// </summary>
        internal List<ObjectDrawInfo> GetSelectedObjects()
        {
            List<ObjectDrawInfo> result = new List<ObjectDrawInfo>();
            result.AddRange(GetSelectedBranches());
            result.AddRange(GetSelectedChangesets());
            result.AddRange(GetSelectedLabels());
            result.AddRange(GetSelectedLinks());
            return result;
        }

        /// <summary>
        /// Changesets come first here, unlike GetSelectedObjects.
        /// </summary>
        public List<IVirtualShape> GetSelectedShapes()
        {
            List<IVirtualShape> result = new List<IVirtualShape>();
            result.AddRange(mSelectedChangesets);
            result.AddRange(mSelectedBranches);
            result.AddRange(mSelectedLabels);
            result.AddRange(mSelectedLinks);
            return result;
        }

        /// <summary>
        /// Clearing first resets IsSelected on the old shapes and redraws them. The new shapes are
        /// added without changing their IsSelected flag or redrawing them. Branch captions, empty
        /// branches and any unlisted type are ignored.
        /// </summary>
        public void UpdateSelectedShapes(List<IVirtualShape> newSelectedShapes)
        {
            ClearSelectedShapes();
            foreach (IVirtualShape shape in newSelectedShapes)
            {
                switch (shape.ShapeType)
                {
                    case ShapeType.Changeset:
                        mSelectedChangesets.Add(shape);
                        break;
                    case ShapeType.Branch:
                        mSelectedBranches.Add(shape);
                        break;
                    case ShapeType.Label:
                        mSelectedLabels.Add(shape);
                        break;
                    case ShapeType.MergeLink:
                        mSelectedLinks.Add(shape);
                        break;
                    case ShapeType.BranchCaption:
                        break;
                    case ShapeType.EmptyBranch:
                        break;
                }
            }
            // Exactly one shape across all four lists sends that object; zero or several send
            // null.
            mFocusListener.OnFocusChanged(GetSelectedObjectsCount() != 1 ? null : GetSelectedObjects()[0]);
        }

        /// <summary>
        /// A null shape changes nothing and sends no notification. Any type without its own case,
        /// such as a branch caption, only drops the selected links and leaves other selections as
        /// they are.
        /// </summary>
        public void SelectShape(IVirtualShape shape, bool isMultiSelection)
        {
            if (shape == null)
                return;

            switch (shape.ShapeType)
            {
                case ShapeType.Changeset:
                    SelectChangeset(shape, isMultiSelection);
                    break;
                case ShapeType.Branch:
                    SelectBranch(shape, isMultiSelection);
                    break;
                case ShapeType.Label:
                    SelectLabel(shape, isMultiSelection);
                    break;
                case ShapeType.MergeLink:
                    SelectLink(shape);
                    break;
                default:
                    ClearSelectedLinks();
                    break;
            }
            mFocusListener.OnFocusChanged(GetSelectedObjectsCount() != 1 ? null : GetSelectedObjects()[0]);
        }

        /// <summary>
        /// The other kinds are always cleared first. For example, with A selected, a multi-click on
        /// B gives A and B, another multi-click on A leaves B, and a plain click on C leaves only
        /// C.
        /// </summary>
        void SelectChangeset(IVirtualShape changeset, bool isMultiSelection)
        {
            ClearSelectedBranches();
            ClearSelectedLabels();
            ClearSelectedLinks();

            if (isMultiSelection && changeset.IsSelected)
            {
                UnSelectSingleChangeset(changeset);
            }
            else
            {
                // A plain click clears the changesets before adding, so clicking an already
                // selected changeset leaves it as the only one and never adds it twice.
                if (!isMultiSelection)
                    ClearSelectedChangesets();
                SelectSingleChangeset(changeset);
            }
        }

        void SelectSingleChangeset(IVirtualShape changeset)
        {
            changeset.IsSelected = true;
            mSelectedChangesets.Add(changeset);
            InvalidateVisualShapes(mSelectedChangesets);
        }

        /// <summary>
        /// Redrawing happens while the shape is still in the list, so it repaints without its
        /// highlight; removing it first would skip that repaint.
        /// </summary>
        void UnSelectSingleChangeset(IVirtualShape changeset)
        {
            changeset.IsSelected = false;
            InvalidateVisualShapes(mSelectedChangesets);
            mSelectedChangesets.Remove(changeset);
        }

        /// <summary>
        /// Applies the same toggle rules as SelectChangeset, to branches.
        /// </summary>
        void SelectBranch(IVirtualShape branch, bool isMultiSelection)
        {
            ClearSelectedChangesets();
            ClearSelectedLabels();
            ClearSelectedLinks();

            if (isMultiSelection && branch.IsSelected)
            {
                UnSelectSingleBranch(branch);
            }
            else
            {
                if (!isMultiSelection)
                    ClearSelectedBranches();
                SelectSingleBranch(branch);
            }
        }

        void SelectSingleBranch(IVirtualShape branch)
        {
            branch.IsSelected = true;
            mSelectedBranches.Add(branch);
            InvalidateVisualShapes(mSelectedBranches);
        }

        void UnSelectSingleBranch(IVirtualShape branch)
        {
            branch.IsSelected = false;
            InvalidateVisualShapes(mSelectedBranches);
            mSelectedBranches.Remove(branch);
        }

        /// <summary>
        /// Applies the same toggle rules as SelectChangeset, to labels.
        /// </summary>
        void SelectLabel(IVirtualShape label, bool isMultiSelection)
        {
            ClearSelectedChangesets();
            ClearSelectedBranches();
            ClearSelectedLinks();

            if (isMultiSelection && label.IsSelected)
            {
                UnSelectSingleLabel(label);
            }
            else
            {
                if (!isMultiSelection)
                    ClearSelectedLabels();
                SelectSingleLabel(label);
            }
        }

        void SelectSingleLabel(IVirtualShape label)
        {
            label.IsSelected = true;
            mSelectedLabels.Add(label);
            InvalidateVisualShapes(mSelectedLabels);
        }

        void UnSelectSingleLabel(IVirtualShape label)
        {
            label.IsSelected = false;
            InvalidateVisualShapes(mSelectedLabels);
            mSelectedLabels.Remove(label);
        }

        /// <summary>
        /// Links have no multi-selection or toggle: the whole selection, of every kind, is replaced
        /// by this one link.
        /// </summary>
        void SelectLink(IVirtualShape mergeLink)
        {
            ClearSelectedShapes();
            SelectSingleLink(mergeLink);
        }

        void SelectSingleLink(IVirtualShape mergeLink)
        {
            mergeLink.IsSelected = true;
            mSelectedLinks.Add(mergeLink);
            InvalidateVisualShapes(mSelectedLinks);
        }

        void ClearSelectedShapes()
        {
            ClearSelectedChangesets();
            ClearSelectedBranches();
            ClearSelectedLabels();
            ClearSelectedLinks();
        }

        /// <summary>
        /// Flags are reset and shapes redrawn before the list is emptied, for the same reason as in
        /// the unselect methods.
        /// </summary>
        void ClearSelectedChangesets()
        {
            foreach (IVirtualShape changeset in mSelectedChangesets)
                changeset.IsSelected = false;
            InvalidateVisualShapes(mSelectedChangesets);
            mSelectedChangesets.Clear();
        }

        void ClearSelectedBranches()
        {
            foreach (IVirtualShape branch in mSelectedBranches)
                branch.IsSelected = false;
            InvalidateVisualShapes(mSelectedBranches);
            mSelectedBranches.Clear();
        }

        void ClearSelectedLabels()
        {
            foreach (IVirtualShape label in mSelectedLabels)
                label.IsSelected = false;
            InvalidateVisualShapes(mSelectedLabels);
            mSelectedLabels.Clear();
        }

        void ClearSelectedLinks()
        {
            foreach (IVirtualShape link in mSelectedLinks)
                link.IsSelected = false;
            InvalidateVisualShapes(mSelectedLinks);
            mSelectedLinks.Clear();
        }

        /// <summary>
        /// Asks each shape in the list to repaint. It is called after every flag change so the
        /// drawing follows IsSelected.
        /// </summary>
        static void InvalidateVisualShapes(List<IVirtualShape> virtualShapes)
        {
            foreach (IVirtualShape virtualShape in virtualShapes)
            {
                virtualShape.InvalidateVisual();
            }
        }

        /// <summary>
        /// Implemented by the owner of the selection to follow which single object has focus. It
        /// receives null when no single object is selected.
        /// </summary>
        public interface IBranchExplorerFocusListener
        {
            void OnFocusChanged(ObjectDrawInfo objecDrawInfo);
        }
    }
}
