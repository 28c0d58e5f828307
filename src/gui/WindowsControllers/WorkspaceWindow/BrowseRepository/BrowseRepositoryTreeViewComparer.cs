/*
 * Compares two repository nodes by the column named in the key, for sorting the repository
 * browser. Compare first handles null inputs, then matches the key against each localized column
 * header and delegates to one per-column method. Most of those compare the display text from
 * BrowseRepositoryInfoView, case-insensitively under the invariant culture; size and changeset
 * compare raw numbers instead. A key that matches no column makes every pair compare equal.
 */
using System.Collections;
using System.Globalization;

using Codice.CM.Common;
using Codice.CM.Common.Tree;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public class BrowseRepositoryViewComparer
    {

        public BrowseRepositoryViewComparer(string key)
        {
            mKey = key;
        }

        public int Compare(
            TreeNode xNode, RepositorySpec xRepSpec,
            TreeNode yNode, RepositorySpec yRepSpec)
        {
            // Two null nodes compare equal. If only one node is null, or either repository spec is
            // null, the result is 1 whatever the argument order.
            if (xNode == null && yNode == null)
                return 0;

            if (xNode == null || yNode == null || xRepSpec == null || yRepSpec == null)
            {
                return 1;
            }

            // The key is matched against localized header text on every call, so it must be the
            // header as localized in the running UI language.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
            {
                return CompareItem(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                return CompareSize(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn))
            {
                return CompareNodeType(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return CompareBranchName(xNode, xRepSpec, yNode, yRepSpec);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                return CompareChangeset(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return CompareOwner(xNode, xRepSpec, yNode, yRepSpec);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                return CompareTimeStampUtc(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
            {
                return CompareRepository(xRepSpec, yRepSpec);
            }

            return 0;
        }

        /// <summary>
        /// Directories, including xlinks, sort before files. Within the same kind, names compare
        /// case-insensitively: folder "z" comes before file "a.txt", and files "apple" and "Readme"
        /// sort in that order.
        /// </summary>
        int CompareItem(TreeNode x, TreeNode y)
        {
            if (BrowseRepositoryInfoView.IsDirectory(x) &&
                !BrowseRepositoryInfoView.IsDirectory(y))
            {
                return -1;
            }

            if (!BrowseRepositoryInfoView.IsDirectory(x) &&
                BrowseRepositoryInfoView.IsDirectory(y))
            {
                return 1;
            }

            return mTextComparer.Compare(
                BrowseRepositoryInfoView.GetName(x),
                BrowseRepositoryInfoView.GetName(y));
        }

        /// <summary>
        /// Sizes go through the numeric comparer on the raw RevInfo values, not the displayed size
        /// text, so a directory's stored size still takes part.
        /// </summary>
        int CompareSize(TreeNode x, TreeNode y)
        {
            return mNumericComparer.Compare(x.RevInfo.Size, y.RevInfo.Size);
        }

        internal int CompareNodeType(TreeNode x, TreeNode y)
        {
            return mTextComparer.Compare(
                BrowseRepositoryInfoView.GetNodeType(x),
                BrowseRepositoryInfoView.GetNodeType(y));
        }

        /// <summary>
        /// Branch names not yet in the cache compare as empty strings, so those rows group together
        /// until their names load.
        /// </summary>
        internal int CompareBranchName(
            TreeNode xNode, RepositorySpec xRepSpec,
            TreeNode yNode, RepositorySpec yRepSpec)
        {
            return mTextComparer.Compare(
                BrowseRepositoryInfoView.GetBranchName(xNode, xRepSpec),
                BrowseRepositoryInfoView.GetBranchName(yNode, yRepSpec));
        }

        internal int CompareChangeset(TreeNode x, TreeNode y)
        {
            return mNumericComparer.Compare(
                x.RevInfo.Changeset,
                y.RevInfo.Changeset);
        }

        internal int CompareOwner(
            TreeNode xNode, RepositorySpec xRepSpec,
            TreeNode yNode, RepositorySpec yRepSpec)
        {
            return mTextComparer.Compare(
                BrowseRepositoryInfoView.GetOwner(xRepSpec.Server, xNode),
                BrowseRepositoryInfoView.GetOwner(yRepSpec.Server, yNode));
        }

        /// <summary>
        /// Compares the formatted local-time text rather than the time values, so the order is that
        /// of the strings produced with the configured date format.
        /// </summary>
        internal int CompareTimeStampUtc(TreeNode x, TreeNode y)
        {
            return mTextComparer.Compare(
                BrowseRepositoryInfoView.GetTimeStampString(x),
                BrowseRepositoryInfoView.GetTimeStampString(y));
        }

        internal int CompareRepository(
            RepositorySpec x, RepositorySpec y)
        {
            return mTextComparer.Compare(
                BrowseRepositoryInfoView.GetRepository(x),
                BrowseRepositoryInfoView.GetRepository(y));
        }

        /// <summary>
        /// Both comparers are created once per instance and reused for every comparison.
        /// </summary>
        readonly string mKey;
        readonly IComparer mNumericComparer = new PositiveLongComparer();
        readonly IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
