/*
 * Wraps the Permission of one security identity in an access-control editor and tracks which
 * permissions are inherited from other objects and which are overridden. Grant and Deny edit the
 * wrapped Permission, showing an informative message when the change conflicts with inheritance.
 * The inheritance tables are keyed by permission and hold the name of the source object.
 * SetGrantedInheritance and SetDeniedInheritance skip any permission already registered through
 * AddOverrideGranted or AddOverrideDenied. GetPermissionsGranted and GetPermissionsDenied remove
 * inherited, non-overridden bits, so the result keeps only what was set directly on this entry.
 */
using Codice.CM.Common;
using static Codice.Client.Common.GuiMessage;
using System.Collections;
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class SEIDPermissionInfo
    {
        Permission mPerm;
        Hashtable mGrantedInherited = new Hashtable();
        Hashtable mDeniedInherited = new Hashtable();
        List<Permissions> mOverrideGranted = new List<Permissions>();
        List<Permissions> mOverrideDenied = new List<Permissions>();
        readonly IGuiMessage mGuiMessage;

        /// <summary>
        /// Each flag lets its warning appear at most once per instance, whichever permission
        /// triggers it.
        /// </summary>
        bool mbGrantAlreadyAdvised = false;
        bool mbDenyAlreadyAdvised = false;
        bool mDirty = false;

        public SEIDPermissionInfo(Permission perm, IGuiMessage guiMessage)
        {
            mPerm = perm;
            mGuiMessage = guiMessage;
        }

        public void Grant(Permissions perm)
        {
            // With an inherited deny present, the deny bit is kept so the inherited deny stays
            // visible; otherwise granting also clears a direct deny of the same permission.
            bool bHasDeniedInh = HasDeniedInheritance(perm);

            if (bHasDeniedInh && !mbGrantAlreadyAdvised)
            {
                mbGrantAlreadyAdvised = true;
                mGuiMessage.ShowMessage(
                    PlasticLocalization.GetString(PlasticLocalization.Name.MsgWarning),
                    PlasticLocalization.GetString(PlasticLocalization.Name.MsgAllowDeny),
                    GuiMessageType.Informative);
            }

            mPerm.AddGranted(perm);

            if (!bHasDeniedInh)
                mPerm.RemoveDenied(perm);
        }

        public void UnGrant(Permissions perm)
        {
            mPerm.RemoveGranted(perm);
        }

        public void Deny(Permissions perm)
        {
            bool bHasGrantedInh = HasGrantedInheritance(perm);
            bool bIsPermGranted = IsGranted(perm);

            // The warning needs both an inherited grant and the permission currently being
            // granted.
            if (bHasGrantedInh & bIsPermGranted && !mbDenyAlreadyAdvised)
            {
                mbDenyAlreadyAdvised = true;
                mGuiMessage.ShowMessage(
                    PlasticLocalization.GetString(PlasticLocalization.Name.MsgWarning),
                    PlasticLocalization.GetString(PlasticLocalization.Name.MsgAllowDeny),
                    GuiMessageType.Informative);
            }

            mPerm.AddDenied(perm);

            // An inherited grant keeps its grant bit; otherwise denying also removes the direct
            // grant.
            if (!bHasGrantedInh)
                mPerm.RemoveGranted(perm);
        }

        public void UnDeny(Permissions perm)
        {
            mPerm.RemoveDenied(perm);
        }

        public void OverrideGrant(Permissions perm)
        {
            mPerm.AddOverrideGranted(perm);
        }

        /// <summary>
        /// Dropping the override restores the plain grant when the permission is recorded as
        /// inherited, so the inherited state reappears.
        /// </summary>
        public void UnOverrideGrant(Permissions perm)
        {
            mPerm.RemoveOverrideGranted(perm);

            if (mGrantedInherited.Contains(perm))
                mPerm.AddGranted(perm);
        }

        public void OverrideDeny(Permissions perm)
        {
            mPerm.AddOverrideDenied(perm);
        }

        public void UnOverrideDeny(Permissions perm)
        {
            mPerm.RemoveOverrideDenied(perm);

            if (mDeniedInherited.Contains(perm))
                mPerm.AddDenied(perm);
        }

        public bool IsGranted(Permissions perm)
        {
            return mPerm.AreGranted(perm);
        }

        public bool IsDenied(Permissions perm)
        {
            return mPerm.AreDenied(perm);
        }

        public bool IsOverrideGranted(Permissions perm)
        {
            return mPerm.AreOverrideGranted(perm);
        }

        public bool IsOverrideDenied(Permissions perm)
        {
            return mPerm.AreOverrideDenied(perm);
        }

        public void SetGrantedInheritance(Permissions perm, string objectName)
        {
            // Overridden permissions are never recorded as inherited, so AddOverrideGranted must
            // be called before this method to have any effect.
            if (mOverrideGranted.Contains(perm))
                return;

            // A permission already recorded gets its object name replaced, so the last caller
            // wins; a null name counts as no inheritance for HasGrantedInheritance.
            if (mGrantedInherited[perm] != null)
            {
                mGrantedInherited[perm] = objectName;
            }
            else
                mGrantedInherited.Add(perm, objectName);
        }

        public bool HasGrantedInheritance(Permissions perm)
        {
            return (GetGrantedInheritance(perm) != null);
        }

        public void SetDeniedInheritance(Permissions perm, string objectName)
        {
            if (mOverrideDenied.Contains(perm))
                return;

            if (mDeniedInherited[perm] != null)
            {
                mDeniedInherited[perm] = objectName;
            }
            else
                mDeniedInherited.Add(perm, objectName);
        }

        public bool HasDeniedInheritance(Permissions perm)
        {
            return (GetDeniedInheritance(perm) != null);
        }

        public void AddOverrideGranted(Permissions perm)
        {
            mOverrideGranted.Add(perm);
        }

        public void AddOverrideDenied(Permissions perm)
        {
            mOverrideDenied.Add(perm);
        }

        public Permissions GetPermissionsGranted()
        {
            // Inherited grants are removed from the clone, except those also override-granted, so
            // the returned flags hold only grants set on this entry.
            Permission permCopy = (Permission)mPerm.Clone();

            foreach (Permissions inheritedPerm in mGrantedInherited.Keys)
            {
                if (IsOverrideGranted(inheritedPerm))
                    continue;

                permCopy.RemoveGranted(inheritedPerm);
            }

            return permCopy.Granted;
        }

        public Permissions GetPermissionsDenied()
        {
            Permission permCopy = (Permission)mPerm.Clone();

            foreach (Permissions inheritedPerm in mDeniedInherited.Keys)
            {
                if (IsOverrideDenied(inheritedPerm))
                    continue;

                permCopy.RemoveDenied(inheritedPerm);
            }

            return permCopy.Denied;
        }

        public Permissions GetPermissionsOverrideGranted()
        {
            return mPerm.OverrideGranted;
        }

        public Permissions GetPermissionsOverrideDenied()
        {
            return mPerm.OverrideDenied;
        }

        /// <summary>
        /// Only stored here; nothing in this class sets or reads it, so callers own its meaning.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return mDirty;
            }
            set
            {
                mDirty = value;
            }
        }

        /// <summary>
        /// Returns the recorded object name, or null when the permission has no entry or its value
        /// is not a string.
        /// </summary>
        string GetGrantedInheritance(Permissions perm)
        {
            return mGrantedInherited[perm] as string;
        }

        string GetDeniedInheritance(Permissions perm)
        {
            return mDeniedInherited[perm] as string;
        }
    }
}
