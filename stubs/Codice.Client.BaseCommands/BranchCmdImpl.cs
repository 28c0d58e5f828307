// Stand-in for BranchCmdImpl of the client core (Codice.Client.BaseCommands): hides and unhides branches of the
// stand-in server.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class BranchCmdImpl
    {
        public static void HideBranches(RepositoryInfo repInfo, List<long> branchIds)
        {
            SetHidden(repInfo, branchIds, true);
        }

        public static void UnhideBranches(RepositoryInfo repInfo, List<long> branchIds)
        {
            SetHidden(repInfo, branchIds, false);
        }

        static void SetHidden(RepositoryInfo repInfo, List<long> branchIds, bool bHidden)
        {
            Codice.CM.Server.RepositoryData repository =
                Codice.CM.Server.RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Id);

            foreach (long branchId in branchIds)
                repository.SetBranchHidden(branchId, bHidden);
        }
    }
}
