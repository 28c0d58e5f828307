/*
 * Pairs a workspace with its display location and repository spec for the GUI list, and tests the
 * entry against a search filter.
 */
using System;

using Codice.CM.Common;

using Codice.Utils;
using PlasticGui.WorkspaceWindow.Topbar;

namespace PlasticGui.WorkspaceWindow.Home.Workspaces
{
    public class WorkspaceGuiEntry
    {
        public readonly WorkspaceInfo Info;
        public readonly string Location;
        public readonly RepositorySpec RepSpec;

        /// <summary>
        /// Entries built this way have an empty location and no repository spec.
        /// </summary>
        public WorkspaceGuiEntry(
            WorkspaceInfo info)
        {
            Info = info;
            Location = string.Empty;
            RepSpec = null;
        }

        public WorkspaceGuiEntry(
            WorkspaceInfo info,
            string location,
            RepositorySpec repSpec)
        {
            Info = info;
            Location = location;
            RepSpec = repSpec;
        }

        /// <summary>
        /// True when the filter occurs, ignoring case, in the workspace's client path or in its
        /// name.
        /// </summary>
        public bool MatchesFilter(string filter)
        {
            return Info.ClientPath.ContainsInvariantCultureIgnoreCase(filter)
                || Info.Name.ContainsInvariantCultureIgnoreCase(filter);
        }
    }
}
