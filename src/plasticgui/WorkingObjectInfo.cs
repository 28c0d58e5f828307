/*
 * Captures the branch and changeset a workspace is currently on, as returned by the Plastic API,
 * and compares two such snapshots by GUID. Calculate queries the working branch and the loaded
 * changeset, and Empty stands for a snapshot with neither.
 */
using Codice.CM.Common;

namespace PlasticGui
{
    public class WorkingObjectInfo
    {
        /// <summary>
        /// This is a shared instance, and the private setters keep callers from changing its
        /// properties.
        /// </summary>
        public static WorkingObjectInfo Empty = new WorkingObjectInfo()
        {
            BranchInfo = null,
            ChangesetInfo = null,
        };

        public BranchInfo BranchInfo { get; private set; }
        public ChangesetInfo ChangesetInfo { get; private set; }

        public long GetChangesetId()
        {
            // -1 signals that no changeset is known, as in Empty.
            if (ChangesetInfo == null)
                return -1;

            return ChangesetInfo.ChangesetId;
        }

        /// <summary>
        /// Two snapshots are equal when ChangesetInfo and BranchInfo are each either null in both
        /// or share the same GUID in both. No other field of those objects is compared.
        /// </summary>
        public bool EqualsTo(WorkingObjectInfo workingObjectInfo)
        {
            if (workingObjectInfo == null)
                return false;

            if ((workingObjectInfo.ChangesetInfo == null) != (ChangesetInfo == null))
                return false;

            if (workingObjectInfo.ChangesetInfo != null &&
                ChangesetInfo != null &&
                workingObjectInfo.ChangesetInfo.GUID != ChangesetInfo.GUID)
            {
                return false;
            }

            if ((workingObjectInfo.BranchInfo == null) != (BranchInfo == null))
                return false;

            if (workingObjectInfo.BranchInfo != null &&
                BranchInfo != null)
                return workingObjectInfo.BranchInfo.GUID == BranchInfo.GUID;

            return true;
        }

        public static WorkingObjectInfo Calculate(WorkspaceInfo wkInfo)
        {
            WorkingObjectInfo result = new WorkingObjectInfo();

            result.BranchInfo = Plastic.API.GetWorkingBranch(wkInfo);

            // The changeset info is looked up in a separate call, using the id of the loaded
            // changeset.
            long loadedCs = Plastic.API.GetLoadedChangeset(wkInfo);

            result.ChangesetInfo = Plastic.API.GetChangesetInfoFromId(wkInfo, loadedCs);

            return result;
        }
    }
}
