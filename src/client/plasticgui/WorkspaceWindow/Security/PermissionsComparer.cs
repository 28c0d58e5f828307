/*
 * Orders boxed Permissions values by their display names from ClientPermissions.GetPermissionName,
 * using culture-sensitive string.Compare. Arguments of any other type make the unboxing casts
 * throw.
 */
using System.Collections;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class PermissionsComparer : IComparer
    {
        int IComparer.Compare(object firstPermission, object secondPermission)
        {
            Permissions firstRPermission = (Permissions)firstPermission;
            Permissions secondRPermission = (Permissions)secondPermission;
            return string.Compare(ClientPermissions.GetPermissionName(firstRPermission), ClientPermissions.GetPermissionName(secondRPermission));
        }
    }
}
