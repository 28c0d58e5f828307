/*
 * Wraps one entry of the merge view as a leaf row of a checkable tree and produces the text each
 * column shows for it. The entry is a plain difference, a file conflict or a directory conflict.
 * Each constructor fills exactly one of these three sources, and the path, revision and difference
 * getters read them in a fixed order: directory conflict first, then file conflict, then plain
 * difference. Checking a row goes through the shared checked-state manager; when that reports a
 * change, the row adjusts the running count kept by the parent category set through SetParent.
 * Author, comment and resolution text can be replaced after construction, and the move highlight
 * regions are computed once and cached until reset.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands.Merge;
using PlasticGui.WorkspaceWindow.Diff;
using Mount = Codice.CM.Common.Mount;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeChangeInfo : ICheckablePlasticTreeNode, Filter.IFilterableRow
    {
        public MergeChangesCategory.Type CategoryType { get { return mCategoryType; } }
        public DirectoryConflict DirectoryConflict { get { return mDirectoryConflict; } }
        public FileConflict FileConflict { get { return mFileConflict; } }
        public ClientWritableXlinkConflict Xlink { get { return mXlink; } }

        /// <summary>
        /// Cached highlight regions for a moved item. They are only meaningful once
        /// mMovedColorsCalculated is true, and they stay null for anything that is not a move.
        /// </summary>
        List<ColorInsideLineTextRegion> mMovedColors = null;
        bool mMovedColorsCalculated = false;
        string mResolutionString;
        /// <summary>
        /// Marked volatile so that a value written by SetAuthor or SetComment on one thread is seen
        /// by readers on another thread without locking.
        /// </summary>
        volatile string mAuthor;
        volatile string mComment;
        /// <summary>
        /// Set by the owning category's constructor. UpdateCheckedState dereferences it, so a row
        /// must be placed in a category before it is checked.
        /// </summary>
        MergeChangesCategory mParent;

        readonly MergeViewCheckedStateManager mCheckedStateManager;
        readonly Mount.MountPointWithPath mMount;
        readonly DirectoryConflict mDirectoryConflict;
        readonly FileConflict mFileConflict;
        readonly MergeWarningMessage mMergeWarningMessage;
        readonly Difference mDifference;

        readonly bool mIsIncomingMerge;
        readonly bool mIsCherrypickMerge;
        readonly MergeChangesCategory.Type mCategoryType;

        readonly ClientWritableXlinkConflict mXlink;

        /// <summary>
        /// Builds a row for a plain difference with no conflict. Both conflict fields and the
        /// warning stay null, so every getter falls through to mDifference.
        /// </summary>
        public MergeChangeInfo(
            Mount.MountPointWithPath mount,
            Difference difference,
            MergeChangesCategory.Type categoryType,
            bool isIncomingMerge,
            bool isCherrypickMerge,
            MergeViewCheckedStateManager checkedStateManager)
        {
            mMount = mount;
            mDifference = difference;
            mCategoryType = categoryType;
            mIsIncomingMerge = isIncomingMerge;
            mIsCherrypickMerge = isCherrypickMerge;
            mCheckedStateManager = checkedStateManager;
        }

        /// <summary>
        /// Same as the first constructor, but also keeps the warning message that GetRemarks shows
        /// for rows in the DiscardedConflicts category.
        /// </summary>
        public MergeChangeInfo(
            Mount.MountPointWithPath mount,
            Difference difference,
            MergeWarningMessage mergeWarningMessage,
            MergeChangesCategory.Type categoryType,
            bool isIncomingMerge,
            bool isCherrypickMerge,
            MergeViewCheckedStateManager checkedStateManager)
        {
            mMount = mount;
            mDifference = difference;
            mMergeWarningMessage = mergeWarningMessage;
            mCategoryType = categoryType;
            mIsIncomingMerge = isIncomingMerge;
            mIsCherrypickMerge = isCherrypickMerge;
            mCheckedStateManager = checkedStateManager;
        }

        /// <summary>
        /// Builds a row for a file conflict. mDifference stays null, so paths and revisions come
        /// from the conflict's source side.
        /// </summary>
        public MergeChangeInfo(
            Mount.MountPointWithPath mount,
            FileConflict conflict,
            MergeChangesCategory.Type categoryType,
            bool isIncomingMerge,
            bool isCherrypickMerge,
            MergeViewCheckedStateManager checkedStateManager)
        {
            mMount = mount;
            mFileConflict = conflict;
            mCategoryType = categoryType;
            mIsIncomingMerge = isIncomingMerge;
            mIsCherrypickMerge = isCherrypickMerge;
            mCheckedStateManager = checkedStateManager;
        }

        /// <summary>
        /// Builds a row for a directory conflict together with its xlink data and an initial
        /// resolution text, which SetResolutionString can later replace.
        /// </summary>
        public MergeChangeInfo(
            Mount.MountPointWithPath mount,
            DirectoryConflict conflict,
            ClientWritableXlinkConflict xlink,
            string resolutionString,
            MergeChangesCategory.Type categoryType,
            bool isIncomingMerge,
            bool isCherrypickMerge,
            MergeViewCheckedStateManager checkedStateManager)
        {
            mMount = mount;
            mDirectoryConflict = conflict;
            mXlink = xlink;
            mResolutionString = resolutionString;
            mCategoryType = categoryType;
            mIsIncomingMerge = isIncomingMerge;
            mIsCherrypickMerge = isCherrypickMerge;
            mCheckedStateManager = checkedStateManager;
        }

        /// <summary>
        /// A change is always a leaf: it reports zero children and a null child list.
        /// </summary>
        int IPlasticTreeNode.GetChildrenCount()
        {
            return 0;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return null;
        }

        void ICheckablePlasticTreeNode.UpdateCheckedState(bool isChecked)
        {
            // The parent is told to move its cached checked count up or down by one only when the
            // manager's Update returns true.
            if (!mCheckedStateManager.Update(this, isChecked))
                return;

            mParent.UpdateCheckedElementsCount(isChecked);
        }

        bool? ICheckablePlasticTreeNode.IsChecked()
        {
            return mCheckedStateManager.GetCheckedValue(this);
        }

        bool ICheckablePlasticTreeNode.IsChangedNode()
        {
            return true;
        }

        /// <summary>
        /// Filter matching goes through the same column lookup as display, so a row matches on
        /// exactly the text it shows in that column.
        /// </summary>
        string Filter.IFilterableRow.GetColumnText(string columnName)
        {
            return GetColumnText(columnName);
        }

        public string GetColumnText(string columnName)
        {
            // Column names are compared with localized header strings, so the caller must pass the
            // header text in the current language. Any other name yields an empty string.
            if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn))
                return GetPathString();
            else if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
                return GetSizeString();
            else if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.AuthorColumn))
                return GetAuthorString();
            else if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.DetailsColumn))
                return GetDetailsString();
            else if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.ResolutionMethodColumn))
                return GetResolutionString();
            else if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
                return GetDateString();
            else if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
                return GetComment();

            return string.Empty;
        }

        public bool IsXLink()
        {
            // Tests the difference chosen by GetDifference, so for conflicts it looks at the
            // source-side difference rather than at mDifference.
            return GetDifference() is DiffXlinkChanged;
        }

        public Mount.MountPointWithPath GetMount()
        {
            return mMount;
        }

        public RevisionInfo GetBaseRevision()
        {
            // Directory conflicts are cast to MergeConflict to reach the source-side difference
            // that carries the revisions.
            if (mDirectoryConflict != null)
                return ((MergeConflict)mDirectoryConflict).SrcDiff.Base;

            if (mFileConflict != null)
                return mFileConflict.Base;

            return mDifference.Base;
        }

        public RevisionInfo GetRevision()
        {
            if (mDirectoryConflict != null)
                return ((MergeConflict)mDirectoryConflict).SrcDiff.RevInfo;

            if (mFileConflict != null)
                return mFileConflict.Src.RevInfo;

            return mDifference.RevInfo;
        }

        /// <summary>
        /// Returns the item's full path. For a move this is the difference's own Path, unlike
        /// GetPathString, which shows both ends of the move.
        /// </summary>
        public string GetPath()
        {
            if (mDirectoryConflict != null)
                return mMount.GetFullCmPath(((MergeConflict)mDirectoryConflict).SrcDiff.Path);

            if (mFileConflict != null)
                return mMount.GetFullCmPath(mFileConflict.Src.Path);

            return mMount.GetFullCmPath(mDifference.Path);
        }

        public string GetMoveSrcPath()
        {
            // Only a plain moved difference has a source path; conflicts and all other differences
            // return null.
            if (mDirectoryConflict != null)
                return null;

            if (mFileConflict != null)
                return null;

            if (mDifference is DiffMoved)
            {
                DiffMoved d = (DiffMoved)mDifference;

                return mMount.GetFullCmPath(d.SrcPath);
            }

            return null;
        }

        public string GetPathString()
        {
            if (mDirectoryConflict != null)
                return mMount.GetFullCmPath(((MergeConflict)mDirectoryConflict).SrcDiff.Path);

            if (mFileConflict != null)
                return mMount.GetFullCmPath(mFileConflict.Src.Path);

            // For a move, the shown text is the localized from/to wording built from both full
            // paths, so it differs from GetPath for the same row.
            if (mDifference is DiffMoved)
            {
                DiffMoved d = (DiffMoved)mDifference;

                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.FromTo,
                    mMount.GetFullCmPath(d.SrcPath),
                    mMount.GetFullCmPath(d.DstPath));
            }

            return mMount.GetFullCmPath(mDifference.Path);
        }

        public List<ColorInsideLineTextRegion> GetMovedColors()
        {
            // The flag, not a null check, decides whether the cache is used, because null is
            // itself a valid cached result for items that are not moves.
            if (mMovedColorsCalculated)
                return mMovedColors;

            if (!(mDifference is DiffMoved))
            {
                mMovedColorsCalculated = true;
                return null;
            }

            DiffMoved d = (DiffMoved)mDifference;

            // Rendering the from/to template with two empty paths leaves only its fixed wording,
            // which is passed to the calculator as its third argument.
            string sharedDirectory = PlasticLocalization.GetString(
                PlasticLocalization.Name.FromTo,
                string.Empty,
                string.Empty);

            mMovedColors = DiffsForMovedCalculator.CalculateContiguousDiffsForMoved(
                mMount.GetFullCmPath(d.SrcPath),
                mMount.GetFullCmPath(d.DstPath),
                sharedDirectory);

            mMovedColorsCalculated = true;

            return mMovedColors;
        }

        public void ResetMovedColors()
        {
            // Only clears the flag. The next GetMovedColors call recomputes the regions and
            // overwrites the cached list.
            mMovedColorsCalculated = false;
        }

        public string GetAuthorString()
        {
            // An author set through SetAuthor wins. Otherwise the owner of the revision chosen by
            // GetRevision is used, and an empty string is returned when either the revision or its
            // owner is missing.
            if (!string.IsNullOrEmpty(mAuthor))
                return mAuthor;

            RevisionInfo revision = GetRevision();

            return revision != null && revision.Owner != null ?
                revision.Owner.Data : string.Empty;
        }

        public string GetComment()
        {
            return mComment;
        }

        public long GetSize()
        {
            RevisionInfo revision = GetRevision();
            // A row without a revision reports a size of 0.
            return revision == null ? 0 : revision.Size;
        }

        public string GetSizeString()
        {
            return MergeViewTexts.GetSizeText(GetRevision());
        }

        public void SetAuthor(string author)
        {
            mAuthor = author;
        }

        public void SetComment(string comment)
        {
            // The comment is stored already formatted, so GetComment and the comment column return
            // the formatted text rather than the value passed in.
            mComment = CommentFormatter.GetFormattedComment(comment);
        }

        public string GetDetailsString()
        {
            // The details text depends on the category type, not on which constructor built the
            // row; see GetRemarks.
            return GetRemarks(
                mCategoryType,
                mIsIncomingMerge,
                GetPath(),
                mDirectoryConflict,
                mIsCherrypickMerge,
                mMergeWarningMessage);
        }

        public string GetResolutionString()
        {
            return mResolutionString;
        }

        public string GetDateString()
        {
            RevisionInfo revision = GetRevision();

            if (revision == null)
                return string.Empty;

            // The result is the relative time followed by the full local timestamp in parentheses.
            // A row without a revision shows an empty string.
            string localTimeAgo = Codice.Client.Common.Time.GetTimeAgoString(revision.LocalTimeStamp);
            string localDateTime = revision.LocalTimeStamp.ToString();

            return string.Format("{0} ({1})", localTimeAgo, localDateTime);
        }

        public void SetResolutionString(string value)
        {
            mResolutionString = value;
        }

        public string GetKey()
        {
            // The key joins the full path and the category name with a colon, for example
            // "/src/a.cs:Moved". The same path listed in two categories therefore gets two
            // distinct keys.
            return string.Format(
                "{0}:{1}",
                GetPath(),
                CategoryType);
        }

        internal void SetParent(MergeChangesCategory parent)
        {
            mParent = parent;
        }

        static string GetRemarks(
            MergeChangesCategory.Type parentCategoryType,
            bool isIncomingMerge,
            string path,
            DirectoryConflict directoryConflict,
            bool bIsCherrypickMerge,
            MergeWarningMessage mergeWarningMessage)
        {
            // Picks the remark by category. The path is used only for moves, the directory
            // conflict and cherry-pick flag only for directory conflicts, and the warning only for
            // discarded conflicts. None or any other value gives an empty string.
            switch (parentCategoryType)
            {
                case MergeChangesCategory.Type.DirectoryConflicts:
                    return DirectoryConflictMessages.GetConflictName(directoryConflict, bIsCherrypickMerge);

                case MergeChangesCategory.Type.FileConflicts:
                    return MergeViewTexts.GetFileChangesInConflictRemark(isIncomingMerge);

                case MergeChangesCategory.Type.Changed:
                    return MergeViewTexts.GetChangesMadeInSourceOfMergeRemark(isIncomingMerge);

                case MergeChangesCategory.Type.FsProtectionChanged:
                    return MergeViewTexts.GetFilesystemPermissionsChangesToApplyRemark(isIncomingMerge);

                case MergeChangesCategory.Type.Moved:
                    return MergeViewTexts.GetMovesToApplyRemark(path, isIncomingMerge);

                case MergeChangesCategory.Type.Deleted:
                    return MergeViewTexts.GetDeletesToApplyRemark(isIncomingMerge);

                case MergeChangesCategory.Type.Added:
                    return MergeViewTexts.GetNewItemsToDownloadRemark(isIncomingMerge);

                case MergeChangesCategory.Type.DiscardedConflicts:
                    return MergeViewTexts.GetDiscardedConflictRemark(mergeWarningMessage);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the difference that describes the item, in the same priority order as the public
        /// getters.
        /// </summary>
        Difference GetDifference()
        {
            if (mDirectoryConflict != null)
                return ((MergeConflict)mDirectoryConflict).SrcDiff;

            if (mFileConflict != null)
                return mFileConflict.Src;

            return mDifference;
        }
    }
}
