// Stand-in for BranchCmdImpl of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class BranchCmdImpl
    {
        public static void HideBranches(RepositoryInfo repInfo, List<long> branchIds)
        {
            throw new NotSupportedException("HideBranches is not stood in");
        }

        public static void UnhideBranches(RepositoryInfo repInfo, List<long> branchIds)
        {
            throw new NotSupportedException("UnhideBranches is not stood in");
        }
    }
}
