/*
 * Read-only holder that pairs a review's info with its owner's user name and destination branch
 * name; MergeRequestHealth reads its Info.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public class MergeRequestData
    {
        public readonly ReviewInfo Info;
        public readonly string OwnerUserName;
        public readonly string DestinationBranchName;

        public MergeRequestData(
            ReviewInfo info,
            string ownerUserName,
            string destinationBranchName)
        {
            Info = info;
            OwnerUserName = ownerUserName;
            DestinationBranchName = destinationBranchName;
        }
    }
}
