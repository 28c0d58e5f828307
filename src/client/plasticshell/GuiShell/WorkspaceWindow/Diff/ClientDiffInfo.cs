/*
 * DiffWithMount pairs a difference with the mount point it belongs to. ClientDiffInfo wraps one as
 * a leaf of the diff tree under a ChangeCategory. The leaf supplies text for filter columns by
 * comparing the column name against localized column titles. It caches the display path,
 * moved-path color regions, owner name, local timestamp and repository spec after computing each
 * once. Only the moved colors can be recomputed, through ResetMovedColors.
 */
using System.IO;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Client.Differences.Graphic;
using Codice.Utils;
using Filter = PlasticGui.Filter;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class DiffWithMount
    {
        public Difference Difference;
        public MountPointWithPath Mount;

        public DiffWithMount(MountPointWithPath mount, Difference diff)
        {
            Mount = mount;
            Difference = diff;
        }
    }

    /// <summary>
    /// A leaf node: every child query returns zero or null.
    /// </summary>
    public class ClientDiffInfo:
        ITreeViewNode, IPlasticTreeNode, IPlasticTreeNodeKey, Filter.IFilterableRow
    {
        public DiffWithMount DiffWithMount { get { return mDiffWithMount; } }
        public string PathString { get { return mPathString; } }

        public ClientDiffInfo(ChangeCategory parent, DiffWithMount diffWithMount)
        {
            mParent = parent;
            mDiffWithMount = diffWithMount;
        }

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
            // Returns null rather than an empty sequence, so callers must check before
            // enumerating.
            return null;
        }

        public ITreeViewNode GetParent()
        {
            return mParent;
        }

        public int GetChildrenCount()
        {
            return 0;
        }

        public ITreeViewNode GetChild(int position)
        {
            return null;
        }

        public int GetChildPosition(ITreeViewNode child)
        {
            return 0;
        }

        string Filter.IFilterableRow.GetColumnText(string columnName)
        {
            // Column names are compared with localized titles, so the caller must pass those same
            // localized strings. Any unknown name yields an empty string.
            if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn))
                return GetPathString();

            if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
                return GetUserName();

            if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                if (mDiffWithMount.Difference.RevInfo != null)
                {
                    // The doubled braces escape, so a configured format of "yyyy-MM-dd" first
                    // gives "{0:yyyy-MM-dd}", which then formats the local timestamp.
                    return string.Format(string.Format("{{0:{0}}}", ClientConfig.Get()
                        .GetClientConfigData().FindOutputDateFormat),
                        GetLocalRevisionDateTime());
                }
                return string.Empty;
            }

            if (columnName == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
                return GetRepositorySpec();

            return string.Empty;
        }

        public string GetPathString()
        {
            return GetPathString(false);
        }

        public string GetPathStringForCopy()
        {
            return GetPathString(true);
        }

        string GetPathString(bool isForCopy)
        {
            // Copy text is the raw difference path, even for moves, and it bypasses the cache.
            if (isForCopy)
                return mDiffWithMount.Difference.Path;

            // Only a non-empty path is cached. An empty path is recomputed on every call.
            if (!string.IsNullOrEmpty(mPathString))
                return mPathString;

            // Non-moved differences display their path unchanged.
            if (isForCopy || !(mDiffWithMount.Difference is DiffMoved))
            {
                mPathString = mDiffWithMount.Difference.Path;
                return mPathString;
            }

            DiffMoved dm = (DiffMoved)mDiffWithMount.Difference;
            // Moved differences display both source and destination through the FromTo localized
            // text.
            mPathString = PlasticLocalization.GetString(
                PlasticLocalization.Name.FromTo, dm.SrcPath, dm.DstPath);

            return mPathString;
        }

        public List<ColorInsideLineTextRegion> GetMovedColors()
        {
            if (mMovedColorsCalculated)
                return mMovedColors;

            if (!(mDiffWithMount.Difference is DiffMoved))
            {
                // A non-moved difference caches the null result, so later calls return null
                // without testing the type again.
                mMovedColorsCalculated = true;
                return null;
            }

            DiffMoved dm = (DiffMoved)mDiffWithMount.Difference;
            // FromTo with both paths empty leaves only the text that sits between source and
            // destination. This lets the color regions line up with the string built in
            // GetPathString.
            string separator = PlasticLocalization.GetString(PlasticLocalization.Name.FromTo, string.Empty, string.Empty);

            mMovedColors = DiffsForMovedCalculator.CalculateContiguousDiffsForMoved(
                dm.SrcPath, dm.DstPath, separator);

            mMovedColorsCalculated = true;

            return mMovedColors;
        }

        /// <summary>
        /// Only clears the flag, so the next GetMovedColors call recomputes the regions.
        /// </summary>
        public void ResetMovedColors()
        {
            mMovedColorsCalculated = false;
        }

        public string GetUserName()
        {
            if (mDiffWithMount.Difference.RevInfo == null)
                return string.Empty;

            // Looked up on the server of the mount's repository. An empty result is not cached and
            // is requested again on the next call.
            if (string.IsNullOrEmpty(mUserName))
                mUserName = Plastic.API.GetUserName(mDiffWithMount.Mount.RepSpec.Server,
                    mDiffWithMount.Difference.RevInfo.Owner);
            return mUserName;
        }

        public System.DateTime GetLocalRevisionDateTime()
        {
            if (mDiffWithMount.Difference.RevInfo == null)
                return System.DateTime.MinValue;

            // MinValue serves as "not yet read", so the revision's timestamp is copied on the
            // first call.
            if (mDateModified.Equals(System.DateTime.MinValue))
                mDateModified = mDiffWithMount.Difference.RevInfo.LocalTimeStamp;

            return mDateModified;
        }

        public string GetRepositorySpec()
        {
            // Built once from the mount's repository spec and reused afterwards.
            if (string.IsNullOrEmpty(mRepositorySpec))
                mRepositorySpec = mDiffWithMount.Mount.RepSpec.ToDisplayString();

            return mRepositorySpec;
        }

        /// <summary>
        /// Combines the display path with the parent category's key. It needs a parent, because
        /// with a null parent the GetKey call on it fails.
        /// </summary>
        public string GetKey()
        {
            ChangeCategory parent = (ChangeCategory)this.GetParent();
            return string.Format("{0}:{1}",
                this.GetPathString(),
                parent.GetKey());
        }

        string mPathString;
        bool mMovedColorsCalculated = false;
        List<ColorInsideLineTextRegion> mMovedColors;
        System.DateTime mDateModified = System.DateTime.MinValue;
        string mUserName;
        string mRepositorySpec;

        DiffWithMount mDiffWithMount;
        ChangeCategory mParent;
    }
}
