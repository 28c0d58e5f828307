/*
 * Holds the inputs for creating a branch: repository, parent branch, changeset, name, comment,
 * task data and whether to switch to the new branch. It also has a Result flag that the
 * constructor sets to false. Being a struct, it is copied on assignment and when passed by value.
 */
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.IssueTrackers;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public struct BranchCreationData
    {
        public bool Result;
        public RepositorySpec RepSpec;
        public BranchInfo ParentBranchInfo;
        public long ChangesetId;
        public string BranchName;
        public string Comments;
        public TaskToMarkAsOpenData TaskToMarkAsOpenData;
        public bool SwitchToBranch;

        public BranchCreationData(
            RepositorySpec repSpec,
            BranchInfo parentBranchInfo,
            long changesetId,
            string branchName,
            string comments,
            TaskToMarkAsOpenData taskToMarkAsOpenData,
            bool switchToBranch)
        {
            Result = false;
            RepSpec = repSpec;
            ParentBranchInfo = parentBranchInfo;
            ChangesetId = changesetId;
            // The name is stored trimmed, so "  dev " becomes "dev" before any validation sees it;
            // a null branchName makes Trim throw NullReferenceException.
            BranchName = branchName.Trim();
            Comments = comments;
            TaskToMarkAsOpenData = taskToMarkAsOpenData;
            SwitchToBranch = switchToBranch;
        }
    }
}
