/*
 * Polls the local list of cloud drive workspaces until one whose repository id matches a given id
 * appears or disappears, or until a timeout elapses. Both waits use one lookup that walks every
 * cloud drive workspace and compares repository ids. Both sleep between tries, so they block the
 * calling thread for up to the whole timeout.
 */
using System.Collections.Generic;
using System.Threading;

using Codice.CM.Common;

namespace PlasticGui.CloudDrive.Workspaces
{
    internal static class WaitForWorkspace
    {
        public static WorkspaceInfo Created(
            RepId expectedRepId,
            int timeoutSeconds = DEFAULT_TIMEOUT_SECONDS,
            int pollIntervalMilliseconds = POLL_INTERVAL_MILLISECONDS)
        {
            int total = 0;

            // Elapsed time is the sum of the sleep intervals, so time spent inside the lookup is
            // not counted; with the defaults of 60 s and 1000 ms, total goes 0, 1000 … 59000,
            // which gives at most 60 lookups.
            while (total < timeoutSeconds * MILLISECONDS_IN_SECOND)
            {
                WorkspaceInfo wkInfo;

                if (WorkspaceExists(expectedRepId, out wkInfo))
                    return wkInfo;

                Thread.Sleep(pollIntervalMilliseconds);
                total += pollIntervalMilliseconds;
            }

            // Reached only when the timeout passes without a match, so callers must handle a null
            // result.
            return null;
        }

        /// <summary>
        /// Returns the same way whether the workspace went away or the timeout elapsed, so the
        /// caller cannot tell the two apart.
        /// </summary>
        internal static void Deleted(
            RepId expectedRepId,
            int timeoutSeconds = DEFAULT_TIMEOUT_SECONDS,
            int pollIntervalMilliseconds = POLL_INTERVAL_MILLISECONDS)
        {
            int total = 0;

            while (total < timeoutSeconds * MILLISECONDS_IN_SECOND)
            {
                WorkspaceInfo wkInfo;

                if (!WorkspaceExists(expectedRepId, out wkInfo))
                    return;

                Thread.Sleep(pollIntervalMilliseconds);
                total += pollIntervalMilliseconds;
            }
        }

        /// <summary>
        /// Yields the first workspace whose repository id equals the expected one; each candidate
        /// costs two API calls, one for the spec and one for the repository info.
        /// </summary>
        static bool WorkspaceExists(
            RepId expectedRepId,
            out WorkspaceInfo workspaceInfo)
        {
            List<WorkspaceInfo> workspaceInfos = Plastic.API.GetAllCloudDriveWorkspaces();

            foreach (WorkspaceInfo wkInfo in workspaceInfos)
            {
                RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);
                RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                if (repInfo.Id.Equals(expectedRepId))
                {
                    workspaceInfo = wkInfo;
                    return true;
                }
            }

            workspaceInfo = null;
            return false;
        }

        const int DEFAULT_TIMEOUT_SECONDS = 60;
        const int POLL_INTERVAL_MILLISECONDS = 1000;
        const int MILLISECONDS_IN_SECOND = 1000;
    }
}
