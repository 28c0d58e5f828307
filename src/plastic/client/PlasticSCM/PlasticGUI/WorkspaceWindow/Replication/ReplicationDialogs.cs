/*
 * Builds titles and status objects for the branch replication dialogs: a dialog title for each
 * replication type, a progress title naming the branch and repository, and a finished status.
 */
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Replication
{
    public static class ReplicationDialogs
    {
        /// <summary>
        /// Pull and Push put the branch name into a localized format, PullRemote uses fixed text,
        /// and any other type gives an empty string. The branch is read only for Pull and Push.
        /// </summary>
        public static string GetReplicationDialogTitle(
            ReplicationType type, Codice.CM.Common.BranchInfo branch)
        {
            switch (type)
            {
                case ReplicationType.Pull:
                    return string.Format(
                        PlasticLocalization.GetString(PlasticLocalization.Name.PullBranch),
                        branch.Name);
                case ReplicationType.PullRemote:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.PullRemoteBranch);
                case ReplicationType.Push:
                    return string.Format(
                        PlasticLocalization.GetString(PlasticLocalization.Name.PushBranch),
                        branch.Name);
            }

            return string.Empty;
        }

        /// <summary>
        /// Because Progress is set to 100, the bar shows full no matter what value was reported
        /// last.
        /// </summary>
        public static Codice.CM.Common.Replication.ReplicationStatus BuildOperationFinishedProgress()
        {
            Codice.CM.Common.Replication.ReplicationStatus result =
                new Codice.CM.Common.Replication.ReplicationStatus();

            result.Status = Codice.CM.Common.Replication.EnumReplicationStatus.Finished;
            result.Progress = 100; // make sure it is a 100%
            return result;
        }

        /// <summary>
        /// Push passes the branch name and the destination repository as separate arguments. Every
        /// other type is treated as a pull and passes the branch name joined to the source
        /// repository with "@".
        /// </summary>
        public static string GetProgressTitle(BranchReplicationData data)
        {
            if (data.Type == ReplicationType.Push)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.PushingProgressTitle,
                    data.BranchInfo.Name,
                    data.DestinationRepSpec.ToDisplayString());
            else
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.PullingProgressTitle,
                    data.BranchInfo.Name + "@" + data.SourceRepSpec.ToDisplayString());
        }
    }
}
