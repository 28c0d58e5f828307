/*
 * Holds a user's name, account kind and server profiles, and derives from them the server shown
 * for the account and its display text. The constructor turns null profiles into an empty list, so
 * HasLocalServer, Server and ToString can read the list without null checks.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common;
using Newtonsoft.Json;

namespace PlasticGui.WorkspaceWindow.Home
{
    public class UserAccount
    {
        public string UserName { get; private set; }
        public List<ServerProfile> Profiles { get; private set; }
        public Type AccountType { get; private set; }

        public bool HasLocalServer
        {
            get
            {
                foreach (ServerProfile profile in Profiles)
                {
                    if (profile.IsLocalServer())
                        return true;
                }

                return false;
            }
        }

        public bool HasClientConfProfile { get; set; }

        public string Server
        {
            get
            {
                if (AccountType == Type.Cloud)
                    return "cloud";

                // Cloud accounts always report "cloud"; other accounts report the first profile's
                // server, or null when there are no profiles.
                return Profiles.Count > 0 ? Profiles[0].Server : null;
            }
        }

        public UserAccount(
            string userName,
            List<ServerProfile> profiles,
            Type type)
        {
            UserName = userName;
            Profiles = profiles ?? new List<ServerProfile>();
            AccountType = type;
        }

        public override string ToString()
        {
            string result = UserName;

            // A cloud account with no profiles falls through to the next branch and prints "name
            // (cloud)"; an on-prem account with no profiles has a null Server and prints "name
            // (OnPrem)".
            if (AccountType == Type.Cloud &&
                Profiles.Count > 0)
            {
                return result +
                    " (" + string.Join(", ",
                    Profiles.Select(p => p.Server)) + ")";
            }
            else if (!string.IsNullOrEmpty(Server))
            {
                return result +
                    " (" + string.Join(", ", new string[] { Server }) + ")";
            }
            else
                return result + " (" + AccountType.ToString() + ")";
        }

        public const string ANY_CLOUD_SERVER = "*@cloud";

        public enum Type
        {
            Cloud,
            OnPrem
        }
    }
}
