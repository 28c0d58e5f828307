/*
 * Holds the latest status snapshot and turns it into node statuses and display strings for the
 * workspace explorer. SetCalculatedStatus swaps in a new snapshot from any thread, and readers
 * take the current reference under the lock and then query it without holding that lock. Until a
 * snapshot is set, lookups return null or a calculating label. When the snapshot carries an error,
 * status lookups return null and the string lookup returns the error text. Otherwise the node's
 * flags are rendered as localized labels joined by a separator.
 */
using System.Text;

using Codice.Client.Common.GameUI;
using Codice.Client.GameUI.Status;

using PlasticGui;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class StatusLoader
    {
        public interface ICalculatedStatus
        {
            LocalConfigurationNodeStatus GetStatus(ConfigurationTreeNode node);
            string GetErrorMessage();
        }

        readonly object mSyncLock = new object();
        /// <summary>
        /// Null until the first snapshot is set.
        /// </summary>
        ICalculatedStatus mStatus;

        /// <summary>
        /// Appended after every label, so the final one is trimmed off when the string is produced.
        /// </summary>
        const string STATUS_SEPARATOR = " | ";

        public void SetCalculatedStatus(ICalculatedStatus status)
        {
            lock (mSyncLock)
            {
                mStatus = status;
            }
        }

        public LocalConfigurationNodeStatus GetStatus(ConfigurationTreeNode node)
        {
            // The reference is read once, so a concurrent SetCalculatedStatus cannot swap the
            // snapshot between the checks and the lookup.
            ICalculatedStatus status = GetCalculatedStatus();
            if (status == null)
                return null;

            // A failed calculation may have no searcher, so the error check must come before
            // GetStatus.
            if (!string.IsNullOrEmpty(status.GetErrorMessage()))
                return null;

            return status.GetStatus(node);
        }

        public string GetStatusStr(ConfigurationTreeNode node)
        {
            ICalculatedStatus status = GetCalculatedStatus();
            if (status == null)
                return PlasticLocalization.GetString(PlasticLocalization.Name.Calculating);

            if (!string.IsNullOrEmpty(status.GetErrorMessage()))
                return status.GetErrorMessage();

            LocalConfigurationNodeStatus nodeStatus = status.GetStatus(node);
            // With no status entry, the label comes from the node itself: the private node type is
            // checked first, then the added flag, and anything else is shown as controlled.
            if (nodeStatus == null)
            {
                if (node is PrivateConfigurationTreeNode)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.Private);

                if (node.IsAdded)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.StatusAdded);

                return PlasticLocalization.GetString(PlasticLocalization.Name.Controlled);
            }

            return GetStatusStr(nodeStatus);
        }

        ICalculatedStatus GetCalculatedStatus()
        {
            lock (mSyncLock)
            {
                return mStatus;
            }
        }

        static string GetStatusStr(LocalConfigurationNodeStatus nodeStatus)
        {
            // Ignored overrides every other flag, so no other label is built for it.
            if (nodeStatus.IsIgnored)
                return PlasticLocalization.GetString(PlasticLocalization.Name.StatusIgnored);

            StringBuilder sb = GetStringBuilderFromStatus(nodeStatus);

            // When no flag is set the builder is empty, which is shorter than the separator, so an
            // empty string is returned instead of a negative-length substring.
            if (sb.Length < STATUS_SEPARATOR.Length)
                return string.Empty;

            // Example: with IsLocked and IsCheckedOut set, the builder holds the lock label, " |
            // ", the checked-out label and " | "; cutting the separator's three characters removes
            // only that trailing separator.
            return sb.ToString(0, sb.Length - STATUS_SEPARATOR.Length);
        }

        /// <summary>
        /// Labels are appended in a fixed order, each one followed by the separator, so the shown
        /// order never depends on how the flags were set.
        /// </summary>
        static StringBuilder GetStringBuilderFromStatus(LocalConfigurationNodeStatus nodeStatus)
        {
            StringBuilder sb = new StringBuilder();

            if (nodeStatus.IsUnderUnresolvedXlink)
            {
                sb.Append(PlasticLocalization.GetString(
                    PlasticLocalization.Name.StatusUnderUnresolvedXlink,
                    nodeStatus.UnresolvedXlink.ChangesetGuid, nodeStatus.UnresolvedXlink.RepSpec));
                sb.Append(STATUS_SEPARATOR);
            }

            if (nodeStatus.IsCannotMerge)
            {
                sb.Append(PlasticLocalization.GetString(PlasticLocalization.Name.StatusCannotMerge));
                sb.Append(STATUS_SEPARATOR);
            }

            if (nodeStatus.IsOutOfDate)
            {
                sb.Append(PlasticLocalization.GetString(PlasticLocalization.Name.StatusOutOfDate));
                sb.Append(STATUS_SEPARATOR);
            }

            if (nodeStatus.IsDeletedOnServer)
            {
                sb.Append(PlasticLocalization.GetString(PlasticLocalization.Name.StatusDeletedOnServer));
                sb.Append(STATUS_SEPARATOR);
            }

            if (nodeStatus.IsLocked)
            {
                sb.Append(PlasticLocalization.GetString(
                    PlasticLocalization.Name.StatusLockedBy, nodeStatus.LockOwnerName));
                sb.Append(STATUS_SEPARATOR);
            }

            if (nodeStatus.IsRetained)
            {
                // The retained label reuses the lock owner name.
                sb.Append(PlasticLocalization.GetString(
                    PlasticLocalization.Name.StatusRetainedBy, nodeStatus.LockOwnerName));
                sb.Append(STATUS_SEPARATOR);
            }

            if (nodeStatus.IsCheckedOut)
            {
                // A checked-out item that also has changes shows the changed label in place of the
                // checked-out one.
                sb.Append(PlasticLocalization.GetString(
                    nodeStatus.IsChanged ? PlasticLocalization.Name.StatusChanged :
                    PlasticLocalization.Name.StatusCheckedOut));
                sb.Append(STATUS_SEPARATOR);
            }

            // This covers changed items that are not checked out; changed and checked-out items
            // were labelled above, so the changed label appears at most once.
            if (nodeStatus.IsChanged && !nodeStatus.IsCheckedOut)
            {
                sb.Append(PlasticLocalization.GetString(PlasticLocalization.Name.StatusChanged));
                sb.Append(STATUS_SEPARATOR);
            }

            // Copied and replaced share a single label.
            if (nodeStatus.IsCopied || nodeStatus.IsReplaced)
            {
                sb.Append(PlasticLocalization.GetString(PlasticLocalization.Name.StatusReplaced));
                sb.Append(STATUS_SEPARATOR);
            }

            if (nodeStatus.IsNotOnDisk)
            {
                sb.Append(PlasticLocalization.GetString(PlasticLocalization.Name.StatusNotOnDisk));
                sb.Append(STATUS_SEPARATOR);
            }

            if (nodeStatus.IsAdded)
            {
                sb.Append(PlasticLocalization.GetString(PlasticLocalization.Name.StatusAdded));
                sb.Append(STATUS_SEPARATOR);
            }

            return sb;
        }
    }
}
