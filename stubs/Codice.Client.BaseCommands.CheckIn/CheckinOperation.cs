// Stand-in for CheckinOperation of the client core (Codice.Client.BaseCommands.CheckIn), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Checkin.Partial;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;
using Codice.Client.GameUI.Checkin;

namespace Codice.Client.BaseCommands.CheckIn
{
    public class CheckinOperation : ICheckinOperation, IPartialCheckinOperation
    {
        public CheckinTree Checkin(string[] toArray, string comment, List<string> nonCheckedoutAsLockedIds, bool bKeepCheckouts, bool bProcessAllMerges, out string resultComment, out List<ItemError> errors)
        {
            string issueTrackerError = null;
            resultComment = comment;
            errors = new List<ItemError>();
            return Checkin(toArray, comment, nonCheckedoutAsLockedIds, null, null, ref issueTrackerError);
        }

        public CheckinOperation(WorkspaceInfo wkInfo, CheckinProgress progress, bool bKeepLock, bool bShelve)
        {
            mWkInfo = wkInfo;
            mProgress = progress;
            mbShelve = bShelve;
        }

        // A Gluon (partial) check-in, or shelve, of the changes under the given paths.
        public CheckinTree Checkin(
            string[] paths, string comment, List<string> localPathsToInclude,
            IList<CheckinConflict> conflictingChangesToFilter, IUnityOrgResolver unityOrgResolver,
            ref string logCheckinInIssueTrackerErrorMessage)
        {
            if (paths == null || paths.Length == 0)
                return null;

            CheckinTree result = new CheckinTree();
            result.RepInfo = Codice.CM.WorkspaceServer.WorkspaceContent.GetRepository(mWkInfo).Info;

            if (mbShelve)
            {
                Codice.CM.Server.ShelveData shelve = Codice.CM.WorkspaceServer.WorkspaceOperations.Shelve(
                    mWkInfo, paths, comment);
                if (shelve == null)
                    return null;

                result.CreatedChangesetId = shelve.Info.ChangesetId;
                return result;
            }

            List<long> skippedItemIds = new List<long>();
            if (conflictingChangesToFilter != null)
                foreach (CheckinConflict conflict in conflictingChangesToFilter)
                    skippedItemIds.Add(conflict.ItemId);

            ChangesetInfo changeset = Codice.CM.WorkspaceServer.WorkspaceOperations.PartialCheckin(
                mWkInfo, paths, comment, skippedItemIds, mProgress);
            if (changeset == null)
                return null;

            result.CreatedChangesetId = changeset.ChangesetId;
            return result;
        }

        public void UpdateCurrentUploadBlock()
        {
        }

        public CheckinOperation()
        {
        }

        public CheckinResult Run(WorkspaceInfo wkInfo, CheckinParams checkinParams)
        {
            mStatus.Status = EnumCheckinStatus.Running;

            ChangesetInfo changeset = Codice.CM.WorkspaceServer.WorkspaceOperations.Checkin(
                wkInfo, checkinParams.paths, checkinParams.comment);

            mStatus.Status = EnumCheckinStatus.Finished;

            if (changeset == null)
                return null;

            CheckinResult result = new CheckinResult();
            result.LastCreatedChangesetId = changeset.ChangesetId;
            result.RepSpec = Codice.CM.WorkspaceServer.WorkspaceStore.GetRepositorySpec(wkInfo);
            result.wkInfo = wkInfo;
            result.WorkingBrId = changeset.BranchId;
            return result;
        }

        public CheckinStatus GetCheckinStatus()
        {
            return mStatus;
        }

        public void Cancel()
        {
            mStatus.Status = EnumCheckinStatus.Cancelling;
        }

        readonly CheckinStatus mStatus = new CheckinStatus();
        readonly WorkspaceInfo mWkInfo;
        readonly CheckinProgress mProgress;
        readonly bool mbShelve;
    }
}
