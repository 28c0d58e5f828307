/*
 * Orders configuration tree nodes for whichever column the view is sorted by, picking a comparer
 * from the column title given at construction. The title is matched against the localized column
 * names, so it must be the same localized text the view shows as the header. Item, status, size,
 * date and changeset columns each use their own node comparer. The last-edited-by column compares
 * the owner text that ConfigurationTreeInfoView shows. A title that matches no column makes every
 * pair compare as equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using PlasticGui;

using Codice.Client.Common.GameUI;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration
{
    public class ConfigurationTreeComparer : IComparer<ConfigurationTreeNode>
    {
        /// <summary>
        /// The key is kept for the comparer's whole life, so sorting by another column needs a new
        /// instance.
        /// </summary>
        public ConfigurationTreeComparer(string key)
        {
            mKey = key;
        }

        public int Compare(ConfigurationTreeNode xNode, ConfigurationTreeNode yNode)
        {
            if (xNode == null && yNode == null)
                return 0;

            if (xNode == null || yNode == null)
            {
                return 1;
            }

            // Each branch calls PlasticLocalization.GetString again on every comparison, and the
            // first matching title wins.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
            {
                return mItemComparer.Compare(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn))
            {
                return mStatusComparer.Compare(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                return mSizeComparer.Compare(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                return mDateComparer.Compare(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                return mChangesetComparer.Compare(xNode, yNode);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.LastEditedByColumn))
            {
                return CompareOwner(xNode, yNode);
            }

            // An unknown column leaves the order unchanged by reporting every pair as equal.
            return 0;
        }

        /// <summary>
        /// Sorts by the same text shown in the column, so private nodes and nodes without revision
        /// info both give an empty string and group together.
        /// </summary>
        int CompareOwner(ConfigurationTreeNode x, ConfigurationTreeNode y)
        {
            return mTextComparer.Compare(
                ConfigurationTreeInfoView.GetNodeOwner(x),
                ConfigurationTreeInfoView.GetNodeOwner(y));
        }

        readonly string mKey;
        /// <summary>
        /// Ignores case and uses the invariant culture, so "Alice" and "alice" compare equal on
        /// every machine.
        /// </summary>
        readonly IComparer mTextComparer = new System.Collections.CaseInsensitiveComparer(CultureInfo.InvariantCulture);
        readonly IComparer mItemComparer = new PlasticGui.ConfigurationTreeNodeItemComparer();
        readonly IComparer mStatusComparer = new PlasticGui.ConfigurationTreeNodeStatusComparer();
        readonly IComparer mSizeComparer = new ConfigurationTreeNodeSizeComparer();
        readonly IComparer mDateComparer = new ConfigurationTreeNodeDateComparer();
        readonly IComparer mChangesetComparer = new ConfigurationTreeNodeChangesetComparer();
    }
}
