/*
 * Carries the input and outcome of creating a cloud workspace: the target server, the requested
 * name, the chosen users or groups, and the SEIDs that validation resolves for them.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.CloudDrive.Workspaces
{
    public class WorkspaceCreationData
    {
        public bool Result;
        /// <summary>
        /// Null until validation resolves users, and it stays null when no users were chosen;
        /// HasCollaborators treats null as none.
        /// </summary>
        public List<SEID> Collaborators;

        public readonly string CloudServer;
        public readonly string WorkspaceName;
        public readonly List<SecurityMember> Users;

        public WorkspaceCreationData(
            string cloudServer,
            string workspaceName,
            List<SecurityMember> users)
        {
            Result = false;

            CloudServer = cloudServer;
            WorkspaceName = workspaceName;
            Users = users;
        }

        /// <summary>
        /// Users must not be null; the constructor stores whatever list it is given.
        /// </summary>
        internal bool HasUsers()
        {
            return Users.Count > 0;
        }

        internal bool HasCollaborators()
        {
            return Collaborators != null && Collaborators.Count > 0;
        }
    }
}
