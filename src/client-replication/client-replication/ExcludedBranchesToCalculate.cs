/*
 * Carries one target into an excluded-branch calculation and back: the worker fills either
 * ExcludedBranches or, on failure, Error.
 */
using System;
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class ExcludedBranchesToCalculate
    {
        public SyncReplicationTarget Destination { get { return mDestination; } }

        public List<ExcludedBranch> ExcludedBranches;
        public Exception Error;

        public ExcludedBranchesToCalculate(SyncReplicationTarget destination)
        {
            mDestination = destination;
        }

        SyncReplicationTarget mDestination;
    }
}
