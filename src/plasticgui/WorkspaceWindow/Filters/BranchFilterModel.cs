/*
 * Turns branch info into filter models holding the branch GUID, its name and whether it is the
 * working branch. Instances come only from the two ToModel factories, since the constructor is
 * private.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Filters
{
    public class BranchFilterModel
    {
        public readonly Guid Guid;
        public readonly string Name;
        public readonly bool IsWorkingBranch;

        BranchFilterModel(Guid guid, string name, bool isWorkingBranch)
        {
            Guid = guid;
            Name = name;
            IsWorkingBranch = isWorkingBranch;
        }

        public static BranchFilterModel ToModel(BranchInfo branch)
        {
            if (branch == null)
                return null;

            // The single-branch form always marks the branch as the working one.
            return new BranchFilterModel(branch.GUID, branch.Name, true);
        }

        public static List<BranchFilterModel> ToModel(
            IEnumerable<BranchInfo> branches, BranchInfo workingBranch)
        {
            List<BranchFilterModel> result = new List<BranchFilterModel>();
            foreach (BranchInfo branch in branches)
            {
                result.Add(new BranchFilterModel(
                    branch.GUID, branch.Name,
                    workingBranch != null && workingBranch.GUID == branch.GUID));
            }
            return result;
        }
    }
}
