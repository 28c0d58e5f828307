/*
 * Pairs a repository with its workspaces so both can be tested against a filter text.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Home.Workspaces;

namespace PlasticGui.WorkspaceWindow.Home
{
    public class RepositoryWithWorkspaces
    {
        public RepositoryInfo RepInfo { get; set; }
        public List<WorkspaceGuiEntry> Workspaces { get; set; }


        /// <summary>
        /// The repository name is checked first, then any workspace match counts. RepInfo and
        /// Workspaces must be set, or this throws.
        /// </summary>
        public bool MatchesFilter(string filter)
        {
            if (RepInfo.Name.ContainsInvariantCultureIgnoreCase(filter))
                return true;

            foreach (WorkspaceGuiEntry ws in Workspaces)
            {
                if (ws.MatchesFilter(filter))
                    return true;
            }

            return false;
        }
    }
}
