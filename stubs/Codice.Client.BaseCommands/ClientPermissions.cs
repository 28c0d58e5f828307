// Stand-in for ClientPermissions of the client core (Codice.Client.BaseCommands): the permissions that apply to an object and their names.
using System;
using System.Collections;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class ClientPermissions
    {
        public static Permissions GetApplicablePermissions(ObjectInfo objectInfo)
        {
            Permissions result = Permissions.None;
            foreach (Permissions perm in GetApplicablePermissionsList(objectInfo))
                result |= perm;
            return result;
        }

        public static IList GetApplicablePermissionsList(ObjectInfo objectInfo)
        {
            ArrayList result = new ArrayList();
            foreach (Permissions perm in Enum.GetValues(typeof(Permissions)))
            {
                if (perm == Permissions.None)
                    continue;

                if (objectInfo is SecuredPathInfo &&
                    (perm == Permissions.CreateRepository || perm == Permissions.CreateBranch ||
                     perm == Permissions.CreateLabel))
                    continue;

                result.Add(perm);
            }
            return result;
        }

        public static string GetPermissionName(Permissions perm)
        {
            return perm.ToString().ToLowerInvariant();
        }

        public static string GetPermissionDescription(Permissions perm)
        {
            return string.Format("Allows the '{0}' operations", GetPermissionName(perm));
        }
    }
}
