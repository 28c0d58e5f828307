/*
 * Carries the security identity chosen in a user or group dialog, with a result flag that starts
 * as false.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class UserGroupData
    {
        public bool Result;
        public SEID User;

        public UserGroupData(SEID user)
        {
            Result = false;
            User = user;
        }
    }
}
