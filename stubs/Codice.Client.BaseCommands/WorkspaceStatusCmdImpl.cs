// Stand-in for WorkspaceStatusCmdImpl of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    /// <summary>
    /// Times one pass over the workspace changes into GettingChanges and Total; the path overload
    /// keeps changes whose path or old path lies under any base path, ignoring depth.
    /// </summary>
    public class WorkspaceStatusCmdImpl
    {
        public List<ChangeInfo> GetChangeMatches(WorkspaceInfo wkInfo, string path, MovedMatchingOptions matchingOptions)
        {
            return Codice.CM.WorkspaceServer.WorkspaceContent.GetMatches(
                wkInfo, path, matchingOptions.AllowedChangesPerUnit);
        }

        public WorkspaceStatusResult GetChanges(WorkspaceInfo wkInfo, WorkspaceStatusOptions statusOptions, MovedMatchingOptions matchingOptions)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

            WorkspaceStatusResult result = new WorkspaceStatusResult();
            result.Changes = Codice.CM.WorkspaceServer.WorkspaceContent.GetChanges(wkInfo, statusOptions);
            result.ExecutionTimes.GettingChanges = watch.ElapsedMilliseconds;
            result.ExecutionTimes.Total = watch.ElapsedMilliseconds;
            return result;
        }

        public WorkspaceStatusCmdImpl(ICmdNotifier notifier)
        {
        }

        public WorkspaceStatusResult GetChanges(
            WorkspaceInfo wkInfo, List<string> basePaths, WorkspaceStatusOptions options,
            MovedMatchingOptions matchingOptions, RecursionDepth depth)
        {
            // The changes of the workspace under the given paths (a move also by its old path).
            WorkspaceStatusResult result = GetChanges(wkInfo, options, matchingOptions);
            result.Changes = result.Changes.FindAll(change => basePaths.Exists(basePath =>
                Codice.Client.Common.PathHelper.IsContainedOn(change.Path, basePath) ||
                (change.OldPath != null && Codice.Client.Common.PathHelper.IsContainedOn(change.OldPath, basePath))));
            return result;
        }
    }
}
