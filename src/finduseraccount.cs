/*
 * Picks the account that owns a profile with the same working mode, security config and server
 * name, with the server compared ignoring case. With no match, or with no profile given, the first
 * account is returned. Null accounts give null, and an empty sequence gives null through
 * FirstOrDefault.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Home
{
    public static class FindUserAccount
    {
        public static UserAccount ForServerProfile(
            ServerProfile profile,
            IEnumerable<UserAccount> accounts)
        {
            if (accounts == null)
                return null;

            if (profile == null)
                return System.Linq.Enumerable.FirstOrDefault(accounts);

            foreach (UserAccount account in accounts)
            {
                foreach (ServerProfile accountProfile in account.Profiles)
                {
                    if (profile.WorkingMode == accountProfile.WorkingMode &&
                        profile.SecurityConfig == accountProfile.SecurityConfig &&
                        profile.Server.Equals(accountProfile.Server,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        return account;
                    }
                }
            }

            return System.Linq.Enumerable.FirstOrDefault(accounts);
        }
    }
}
