/*
 * Maps each permission to its PermissionData in a Hashtable and sets the grant and deny checkbox
 * states for one permission at a time from its checked, inherited and overridden flags.
 * AllGrantEnabled and AllDenyEnabled then report whether every registered box in one column can be
 * edited.
 */
using System.Collections;

using Codice.CM.Common;
using PlasticGui;


namespace PlasticGui.WorkspaceWindow.Security
{
    internal class PermissionCheckBoxes
    {
        internal void AddCheckBoxes(Permissions perm, PermissionData guiPerm)
        {
            // Hashtable.Add throws if the permission is already registered.
            mCheckBoxes.Add(perm, guiPerm);
        }

        internal void SetPairStatus(Permissions perm, 
            bool bGrantedChecked, bool bGrantedInherited, bool bGrantedOverridden,
            bool bDeniedChecked, bool bDeniedInherited, bool bDeniedOverrided)
        {
            // The permission must be registered first, because an absent key yields null here. A
            // box is editable when its value is overridden or not inherited. For example, a grant
            // that is inherited and not overridden gives GrantedEnabled false, while one that is
            // inherited and overridden gives true.
            PermissionData permData = mCheckBoxes[ perm ] as PermissionData;

            permData.GrantedChecked = bGrantedChecked;
            permData.DeniedChecked = bDeniedChecked;
            permData.GrantedEnabled = (bGrantedOverridden || !bGrantedInherited);
            permData.DeniedEnabled = (bDeniedOverrided || !bDeniedInherited);
            permData.OverrideGrantedChecked = bGrantedOverridden;
            permData.OverrideDeniedChecked = bDeniedOverrided;
        }

        internal bool AllGrantEnabled()
        {
            // Returns true when no permissions are registered.
            foreach (PermissionData GuiPerm in mCheckBoxes.Values)
            {
                if (!GuiPerm.GrantedEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        internal bool AllDenyEnabled()
        {
            foreach (PermissionData GuiPerm in mCheckBoxes.Values)
            {
                if (!GuiPerm.DeniedEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        internal PermissionData GetGuiPermission(Permissions perm)
        {
            // Returns null for a permission never added.
            return mCheckBoxes[perm] as PermissionData;
        }

        Hashtable mCheckBoxes = new Hashtable();
    }
}
