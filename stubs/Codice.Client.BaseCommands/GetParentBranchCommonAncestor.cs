// Stand-in for GetParentBranchCommonAncestor of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.Client.BaseCommands
{
    public static class GetParentBranchCommonAncestor
    {
        public static bool TryGet(RepositoryInfo repInfo, BranchInfo brInfo, IItemHandler itemHandler, IBranchHandler branchHandler, out long commonAncestorId)
        {
            throw new NotSupportedException("TryGet is not stood in");
        }
    }
}
