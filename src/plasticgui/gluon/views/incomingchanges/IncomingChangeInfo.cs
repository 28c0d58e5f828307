/*
 * Wraps one incoming item as a leaf of the incoming changes tree. It is built either from a mount
 * plus a Difference or from a GluonFileConflict, and the accessors use the conflict whenever one
 * is present. It supplies column text for the view and the values IncomingChangeInfoComparer sorts
 * on, caches colour regions for moved paths, and holds last-edited-by and comment values that
 * arrive later through internal setters. Checking goes through the shared CheckedStateManager and
 * adjusts the owning category's cached count. SetCategory must be called before CategoryType,
 * GetKey or checking are used.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Partial;
using Codice.CM.Client.Differences.Graphic;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public class IncomingChangeInfo : ICheckablePlasticTreeNode
    {
        /// <summary>
        /// Reads through mCategory, so SetCategory must have been called first.
        /// </summary>
        public IncomingChangeCategory.Type CategoryType { get { return mCategory.CategoryType; } }

        public GluonFileConflict Conflict { get { return mFileConflict; } }
        public Difference Difference { get { return mDifference; } }

        /// <summary>
        /// Difference form: mFileConflict stays null, which selects the Difference branches in the
        /// accessors below.
        /// </summary>
        public IncomingChangeInfo(
            MountPointWithPath mount,
            Difference difference,
            CheckedStateManager checkedStateManager)
        {
            mMount = mount;
            mDifference = difference;
            mCheckedStateManager = checkedStateManager;
        }

        /// <summary>
        /// Conflict form: mMount and mDifference stay null, so every accessor below that checks for
        /// a conflict returns the conflict's data.
        /// </summary>
        public IncomingChangeInfo(
            GluonFileConflict conflict,
            CheckedStateManager checkedStateManager)
        {
            mFileConflict = conflict;
            mCheckedStateManager = checkedStateManager;
        }

        public void SetCategory(IncomingChangeCategory category)
        {
            mCategory = category;
        }

        public string GetColumnText(string columnName)
        {
            // Columns are matched by their localized header text. Any other column, such as an
            // unknown one, gives an empty string.
            if (columnName == PlasticLocalization.GetString(
                        PlasticLocalization.Name.PathColumn))
            {
                return GetPathString();
            }

            if (columnName == PlasticLocalization.GetString(
                        PlasticLocalization.Name.LastEditedByColumn))
            {
                return GetLastEditedBy();
            }

            if (columnName == PlasticLocalization.GetString(
                        PlasticLocalization.Name.SizeColumn))
            {
                return GetSizeString();
            }

            if (columnName == PlasticLocalization.GetString(
                        PlasticLocalization.Name.DateModifiedColumn))
            {
                return GetDateModifiedString();
            }

            if (columnName == PlasticLocalization.GetString(
                        PlasticLocalization.Name.CommentColumn))
            {
                return GetComment();
            }

            return string.Empty;
        }

        public bool IsXLink()
        {
            // False for conflict-based items, whose mDifference is null.
            return mDifference is DiffXlinkChanged;
        }

        public MountPointWithPath GetMount()
        {
            if (mFileConflict != null)
                return mFileConflict.Mount;

            return mMount;
        }

        public RevisionInfo GetBaseRevision()
        {
            if (mFileConflict != null)
                return mFileConflict.Base;

            return mDifference.Base;
        }

        public RevisionInfo GetRevision()
        {
            if (mFileConflict != null)
                return mFileConflict.Source;

            return mDifference.RevInfo;
        }

        public string GetPath()
        {
            if (mFileConflict != null)
                return mFileConflict.CmPath;

            return mMount.GetFullCmPath(mDifference.Path);
        }

        /// <summary>
        /// Only moved differences have a source path. Conflicts and all other differences give
        /// null.
        /// </summary>
        public string GetMoveSrcPath()
        {
            if (mFileConflict != null)
                return null;

            if (mDifference is DiffMoved)
            {
                DiffMoved difMoved = (DiffMoved)mDifference;
                return mMount.GetFullCmPath(difMoved.SrcPath);
            }

            return null;
        }

        public string GetPathString()
        {
            if (mFileConflict != null)
                return mFileConflict.CmPath;

            if (mDifference is DiffMoved)
            {
                DiffMoved difMoved = (DiffMoved)mDifference;
                // This from/to text is what the Path column shows, and it is also what the
                // comparer sorts on and what GetKey uses.
                return PlasticLocalization.GetString(PlasticLocalization.Name.FromTo,
                    mMount.GetFullCmPath(difMoved.SrcPath), mMount.GetFullCmPath(difMoved.DstPath));
            }

            return mMount.GetFullCmPath(mDifference.Path);
        }

        public List<ColorInsideLineTextRegion> GetMovedColors()
        {
            // The result is cached, including null for items that are not moves, until
            // ResetMovedColors is called.
            if (mMovedColorsCalculated)
                return mMovedColors;

            if (!(mDifference is DiffMoved))
            {
                mMovedColorsCalculated = true;
                return null;
            }

            DiffMoved diffMoved = (DiffMoved)mDifference;
            // FromTo with empty arguments yields only the connecting text, which the calculator
            // takes alongside the two full paths.
            string fromTo = PlasticLocalization.GetString(PlasticLocalization.Name.FromTo,
                string.Empty, string.Empty);
            mMovedColors = DiffsForMovedCalculator.CalculateContiguousDiffsForMoved(
                mMount.GetFullCmPath(diffMoved.SrcPath),
                mMount.GetFullCmPath(diffMoved.DstPath),
                fromTo);
            mMovedColorsCalculated = true;
            return mMovedColors;
        }

        public void ResetMovedColors()
        {
            // Only clears the flag, so the next GetMovedColors call recomputes the regions.
            mMovedColorsCalculated = false;
        }

        public string GetLastEditedBy()
        {
            // A value set through SetLastEditedBy takes priority. Otherwise the revision owner is
            // used, or an empty string when the revision or its owner is missing.
            if (!string.IsNullOrEmpty(mLastEditedBy))
                return mLastEditedBy;

            RevisionInfo revInfo = GetRevision();
            if (revInfo == null || revInfo.Owner == null)
                return string.Empty;

            return revInfo.Owner.Data;
        }

        public string GetComment()
        {
            return mComment;
        }

        public long GetSize()
        {
            // A missing revision counts as size 0.
            return GetRevision() == null ? 0 : GetRevision().Size;
        }
         
        public string GetSizeString()
        {
            // Directory differences show no size. Conflict items have no Difference and always
            // show one.
            if (mDifference != null && mDifference.IsDirectory)
                return string.Empty;

            return BaseServices.GetFileSizeStr(GetSize());
        }
         
        public DateTime GetModifiedDate()
        {
            // A missing revision gives DateTime.MinValue, which comes first in an ascending date
            // sort.
            return GetRevision() == null ? DateTime.MinValue : GetRevision().LocalTimeStamp;
        }
         
        public string GetDateModifiedString()
        {
            // The relative time, then the full date in parentheses.
            return string.Format("{0} ({1})",
                Time.GetTimeAgoString(GetModifiedDate()),
                GetModifiedDate());
        }

        public string GetKey()
        {
            // The key is the path text and the category type name joined by a colon, so the same
            // path under two categories, such as Changed and Moved, gives two different keys.
            IncomingChangeCategory category = (IncomingChangeCategory)((IPlasticTreeNode)this).GetParent();
            return string.Format("{0}:{1}", GetPathString(), category.GetKey());
        }

        internal void SetLastEditedBy(string lastEditedBy)
        {
            mLastEditedBy = lastEditedBy;
        }

        internal void SetComment(string comment)
        {
            mComment = comment;
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return 0;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mCategory;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return null;
        }

        void ICheckablePlasticTreeNode.UpdateCheckedState(bool isChecked)
        {
            // The category's count moves only when the manager's Update returns true, which keeps
            // the cached count in step with the manager.
            if (!mCheckedStateManager.Update(this, isChecked))
                return;

            mCategory.UpdateCheckedElementsCount(isChecked);
        }

        bool? ICheckablePlasticTreeNode.IsChecked()
        {
            return mCheckedStateManager.GetCheckedValue(this);
        }

        bool ICheckablePlasticTreeNode.IsChangedNode()
        {
            return true;
        }

        List<ColorInsideLineTextRegion> mMovedColors;
        bool mMovedColorsCalculated = false;

        /// <summary>
        /// Both are volatile, so each read sees the latest value written by the internal setters
        /// without locking.
        /// </summary>
        volatile string mLastEditedBy;
        volatile string mComment;

        IncomingChangeCategory mCategory;
        readonly CheckedStateManager mCheckedStateManager;
        readonly GluonFileConflict mFileConflict;
        readonly MountPointWithPath mMount;
        readonly Difference mDifference;
    }
}
