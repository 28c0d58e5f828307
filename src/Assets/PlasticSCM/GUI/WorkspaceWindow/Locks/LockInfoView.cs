/*
 * Turns a LockInfo into display text, either one column at a time for the locks table or as a
 * single details string. Each column identifier is compared with a localized column name, and an
 * unmatched identifier gives an empty string. Branch names come from the branch cache by holder or
 * destination branch id. Owner names are looked up on the repository's server from the lock's SEID
 * data. The modification time is shown relative to now, in local time.
 */
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.Locks;
using PlasticGui;
using Codice.Client.BaseCommands.BranchExplorer;

namespace PlasticGui.WorkspaceWindow.Locks
{
    public static class LockInfoView
    {
        public static string GetColumnText(
            RepositorySpec repSpec,
            LockInfo lockInfo,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
            {
                return lockInfo.CmPath;
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn))
            {
                return GetStatusString(lockInfo.Status);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                return GetDateTimeString(lockInfo.UtcTicks);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return GetHolderBranchNameString(repSpec, lockInfo);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.OwnerColumn))
            {
                return GetUserNameString(repSpec, lockInfo);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.DestinationBranchColumn))
            {
                return GetDestinationBranchNameString(repSpec, lockInfo);
            }

            return string.Empty;
        }

        public static string GetDetailsText(RepositorySpec repSpec, LockInfo lockInfo)
        {
            // Arguments are passed as status, date, holder branch, owner, destination branch, and
            // must line up with the placeholders of the localized format string.
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.LockInfoDetailsFormatString,
                GetStatusString(lockInfo.Status),
                GetDateTimeString(lockInfo.UtcTicks),
                GetHolderBranchNameString(repSpec, lockInfo),
                GetUserNameString(repSpec, lockInfo),
                GetDestinationBranchNameString(repSpec, lockInfo));
        }

        static string GetStatusString(LockInfo.LockStatus lockStatus)
        {
            switch (lockStatus)
            {
                case LockInfo.LockStatus.Granted:
                    return BaseCommandsLocalization.GetString(
                        BaseCommandsLocalization.Name.Granted);

                case LockInfo.LockStatus.Locked:
                    return BaseCommandsLocalization.GetString(
                        BaseCommandsLocalization.Name.Locked);
            }

            // Any status other than Granted or Locked shows as empty text.
            return string.Empty;
        }

        static string GetDateTimeString(long utcTicks)
        {
            // Zero or negative ticks give an empty cell rather than a date; for example, a lock
            // with UtcTicks 0.
            if (!(utcTicks > 0))
                return string.Empty;

            // The ticks are read as UTC and converted to local time before being formatted as
            // elapsed time.
            return Time.GetTimeAgoString(
                new DateTime(utcTicks, DateTimeKind.Utc).ToLocalTime());
        }

        static string GetHolderBranchNameString(RepositorySpec repSpec, LockInfo lockInfo)
        {
            // The holder branch is the one shown under the Branch column.
            return BranchInfoCache.GetProtectedBranchName(repSpec, lockInfo.HolderBranchId);
        }

        static string GetDestinationBranchNameString(RepositorySpec repSpec, LockInfo lockInfo)
        {
            return BranchInfoCache.GetProtectedBranchName(repSpec, lockInfo.DestinationBranchId);
        }

        static string GetUserNameString(RepositorySpec repSpec, LockInfo lockInfo)
        {
            return Plastic.API.GetUserName(repSpec.Server, new SEID(lockInfo.SEIDData, false));
        }
    }
}
