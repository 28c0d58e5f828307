// Stand-in for WorkingBranchResolverProvider of the workspace server (Codice.CM.WorkspaceServer): the working-branch
// resolver of each workspace, swapped for the length of an operation.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkingBranchResolverProvider
    {
        public static IWorkingBranchIdResolver SetCustomWorkingBranchResolver(
            WorkspaceInfo wkInfo, IWorkingBranchIdResolver resolver)
        {
            lock (mResolvers)
            {
                IWorkingBranchIdResolver previous;
                mResolvers.TryGetValue(wkInfo.Id, out previous);
                mResolvers[wkInfo.Id] = resolver;
                return previous;
            }
        }

        public static void RestoreCustomWorkingBranchResolver(
            WorkspaceInfo wkInfo, IWorkingBranchIdResolver resolver)
        {
            lock (mResolvers)
            {
                if (resolver == null)
                    mResolvers.Remove(wkInfo.Id);
                else
                    mResolvers[wkInfo.Id] = resolver;
            }
        }

        static readonly Dictionary<Guid, IWorkingBranchIdResolver> mResolvers =
            new Dictionary<Guid, IWorkingBranchIdResolver>();
    }
}
