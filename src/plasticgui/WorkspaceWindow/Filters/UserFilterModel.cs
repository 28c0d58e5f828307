/*
 * Turns resolved users into filter models holding the user's SEID and name, built only through
 * ToModel since the constructor is private.
 */
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Filters
{
    public class UserFilterModel
    {
        public readonly SEID Seid;
        public readonly string Name;

        UserFilterModel(SEID seid, string name)
        {
            Seid = seid;
            Name = name;
        }

        public static UserFilterModel ToModel(ResolvedUser user)
        {
            if (user == null)
                return null;

            return new UserFilterModel(user.User, user.Name);
        }

        public static List<UserFilterModel> ToModel(IEnumerable<ResolvedUser> users)
        {
            List<UserFilterModel> result = new List<UserFilterModel>();
            // A null user in the sequence becomes a null entry, since the single-user ToModel
            // returns null for it.
            foreach (ResolvedUser user in users)
                result.Add(ToModel(user));
            return result;
        }
    }
}
