// Stand-in for DiffViewEntryChangeInfoAdapter of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public class DiffViewEntryChangeInfoAdapter
    {
        public DiffViewEntry Adapt(ChangeInfo changeInfo, ChangeInfo changedForMoved)
        {
            // A pending change: the loaded revision (none for an added or private item) against the file on
            // disk (none for a deleted item). The entry's path is the local one.
            bool bDeleted = (changeInfo.ChangeTypes & (ChangeTypes.Deleted | ChangeTypes.LocallyDeleted)) != 0;
            DiffViewEntry result = new DiffViewEntry();
            result.Path = changeInfo.Path;
            result.RepSpec = changeInfo.RepositorySpec;
            result.Type = changeInfo.RevInfo == null ? EnumCodeReviewEntryType.Added :
                bDeleted ? EnumCodeReviewEntryType.Deleted : EnumCodeReviewEntryType.Changed;
            result.Left = DiffViewEntryClientDiffAdapter.NewData(changeInfo.RevInfo, changeInfo.RepositorySpec);
            result.Right = new CodeReviewData();
            result.Right.RepositorySpec = changeInfo.RepositorySpec;

            if (bDeleted)
                return result;

            result.Right.bLocalData = true;
            result.Right.RevSpec = changeInfo.Path;
            result.Right.DataType = System.IO.Directory.Exists(changeInfo.Path) ? EnumRevisionType.Directory :
                changeInfo.RevInfo != null ? changeInfo.RevInfo.Type : EnumRevisionType.Text;
            return result;
        }

        public DiffViewEntryChangeInfoAdapter(BranchResolver branchResolver)
        {
        }
    }
}
