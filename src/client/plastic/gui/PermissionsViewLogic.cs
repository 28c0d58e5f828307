/*
 * Drives the permissions grid for one selected SEID. It turns checkbox and push-button actions
 * into changes on a shared PermissionsTable and reports each edit back to PermissionsDialogLogic.
 * Initialize must run first, since it supplies the table, a sorted copy of the applicable
 * permissions and the dialog logic. SetSelectedSeid then rebuilds the rows and reloads their check
 * states from the table. A permission is editable in a column unless it is inherited there and not
 * overridden. That rule decides which permissions the Grant all and Deny all actions touch, and
 * whether those buttons are enabled.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class PermissionsViewLogic
    {
        /// <summary>
        /// Implemented by the UI; every member returns void, so this logic only pushes state into
        /// the view.
        /// </summary>
        public interface IPermissionsView
        {
            void FillPermissions(List<PermissionData> permissions);
            void ActivateInPanel();
            void DeactivateInPanel();
            void Invalidate();
            void SetupButtonsState(
                bool grantAllEnabled, bool denyAllEnabled);
            void UpdateGrantAllPushButtonState(bool areAllGrantedOn);
            void UpdateDenyAllPushButtonState(bool areAllDeniedOn);
        }

        public PermissionsViewLogic(IPermissionsView permissionsView)
        {
            mPermissionsView = permissionsView;
        }

        public void Initialize(
            PermissionsTable permissionTable,
            IList applicablePermissions,
            SEID owner,
            PermissionsDialogLogic permissionsDialogLogic)
        {
            mPermissionTable = permissionTable;
            // Copied before sorting so the caller's list keeps its order; every loop below follows
            // this sorted order.
            mApplicablePermissions = new ArrayList(applicablePermissions);
            mApplicablePermissions.Sort(new PermissionsComparer());
            mOwner = owner;
            mPermissionsDialogLogic = permissionsDialogLogic;
        }

        public void SetSelectedSeid(SEID seid)
        {
            mSelectedSeid = seid;

            SetupPermissionsDisplay();
        }

        /// <summary>
        /// Rows are rebuilt on every call, replacing mCheckBoxes. With no selection the panel is
        /// deactivated. Otherwise check states are loaded, both Grant all and Deny all buttons are
        /// reset to off, and their enabled state follows whether any permission is editable.
        /// </summary>
        public void SetupPermissionsDisplay()
        {
            FillPermissions();

            if (mSelectedSeid == null)
            {
                mPermissionsView.DeactivateInPanel();
            }
            else
            {
                UpdatePermissionCheckBoxes(mSelectedSeid);

                mPermissionsView.UpdateGrantAllPushButtonState(false);
                mPermissionsView.UpdateDenyAllPushButtonState(false);
                mPermissionsView.SetupButtonsState(
                    AnyPermissionCanBeGranted(), AnyPermissionCanBeDenied());

                mPermissionsView.ActivateInPanel();
            }
        }

        public void ChangePermission(
            PermissionData guiPerm,
            EnumPermissionType permType,
            bool bChecked)
        {
            // Ignored when no SEID is selected.
            if (mSelectedSeid == null)
                return;

            SEIDPermissionInfo permInfo = mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid);

            if (permInfo != null)
            {
                permInfo.IsDirty = true;
            }

            ApplyChangePermission(guiPerm, permType, bChecked);

            // Only the changed permission's checks are refreshed. Button enablement is then
            // recomputed, because an override change can lock or unlock a permission for Grant all
            // or Deny all.
            UpdateChecksForPermission(mSelectedSeid, guiPerm.Permission);

            mPermissionsView.SetupButtonsState(
                AnyPermissionCanBeGranted(), AnyPermissionCanBeDenied());

            OnAclInfoChanged();
        }

        /// <summary>
        /// isGrantAllPushButton picks the Grant all or Deny all path. Either way the row is marked
        /// dirty, all check states are reloaded and the dialog logic is told the ACL changed.
        /// </summary>
        public void UpdateAll(bool isGrantAllPushButton)
        {
            if (mSelectedSeid == null)
                return;

            if (isGrantAllPushButton)
            {
                UpdateAllGrant();
            }
            else
            {
                UpdateAllDeny();
            }

            mPermissionTable.SetAllDirty(mSelectedSeid);

            UpdatePermissionCheckBoxes(mSelectedSeid);

            OnAclInfoChanged();
        }

        public void ChangeOwner(SEID selectedSEID)
        {
            if (selectedSEID == null)
                return;

            // Compared with ==, so choosing the current owner again neither records a change nor
            // notifies the dialog logic.
            if (mOwner == selectedSEID)
                return;

            mOwner = selectedSEID;

            mPermissionTable.ChangeOwner(selectedSEID);

            OnAclInfoChanged();
        }
        public void Invalidate()
        {
            mPermissionsView.Invalidate();
        }

        public PermissionData GetGuiPermission(Permissions perm)
        {
            // Valid only after FillPermissions has created mCheckBoxes, which happens in
            // SetupPermissionsDisplay.
            return mCheckBoxes.GetGuiPermission(perm);
        }

        void FillPermissions()
        {
            mCheckBoxes = new PermissionCheckBoxes();

            List<PermissionData> permissions = new List<PermissionData>();

            foreach (Permissions permission in mApplicablePermissions)
            {
                // Every row starts with all six flags false; UpdatePermissionCheckBoxes loads the
                // real states afterwards.
                PermissionData guiPermission = new PermissionData(
                    permission,
                    ClientPermissions.GetPermissionName(permission),
                    ClientPermissions.GetPermissionDescription(permission),
                    false,
                    false,
                    false,
                    false,
                    false,
                    false);

                permissions.Add(guiPermission);

                mCheckBoxes.AddCheckBoxes(permission, guiPermission);
            }

            mPermissionsView.FillPermissions(permissions);
        }

        void UpdatePermissionCheckBoxes(SEID seid)
        {
            foreach (Permissions permission in mApplicablePermissions)
            {
                UpdateChecksForPermission(seid, permission);
            }

            mPermissionsView.Invalidate();
        }

        void UpdateChecksForPermission(
            SEID seid,
            Permissions perm)
        {
            SEIDPermissionInfo seidPermissionInfo = mPermissionTable.GetSEIDPermissionInfo(seid);

            // A SEID without a row leaves the checkboxes as they are.
            if (seidPermissionInfo == null)
                return;

            // Passes granted, inherited-grant and override-grant, then the same three for the deny
            // side.
            mCheckBoxes.SetPairStatus(
                    perm,
                    seidPermissionInfo.IsGranted(perm),
                    seidPermissionInfo.HasGrantedInheritance(perm),
                    seidPermissionInfo.IsOverrideGranted(perm),
                    seidPermissionInfo.IsDenied(perm),
                    seidPermissionInfo.HasDeniedInheritance(perm),
                    seidPermissionInfo.IsOverrideDenied(perm));
        }

        /// <summary>
        /// Each permType maps the checked state to one set or clear call on the selected SEID's
        /// row. Granted, Denied, OverrideGranted and OverrideDenied are tested in turn, and only
        /// the branch for the given type acts.
        /// </summary>
        void ApplyChangePermission(
            PermissionData guiPerm,
            EnumPermissionType permType,
            bool bChecked)
        {
            if (permType == EnumPermissionType.epcGranted)
            {
                if (bChecked)
                {
                    mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid).Grant(guiPerm.Permission);
                }
                else
                    mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid).UnGrant(guiPerm.Permission);
                return;
            }

            if (permType == EnumPermissionType.epcDenied)
            {
                if (bChecked)
                {
                    mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid).Deny(guiPerm.Permission);
                    return;
                }

                mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid).UnDeny(guiPerm.Permission);
            }

            if (permType == EnumPermissionType.epcOverrideGranted)
            {
                if (bChecked)
                {
                    mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid).OverrideGrant(guiPerm.Permission);
                    return;
                }

                mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid).UnOverrideGrant(guiPerm.Permission);
                return;
            }

            if (permType == EnumPermissionType.epcOverrideDenied)
            {
                if (bChecked)
                {
                    mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid).OverrideDeny(guiPerm.Permission);
                    return;
                }

                mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid).UnOverrideDeny(guiPerm.Permission);
            }
        }

        /// <summary>
        /// True as soon as one applicable permission is editable in the grant column; false when
        /// the SEID has no row.
        /// </summary>
        bool AnyPermissionCanBeGranted()
        {
            SEIDPermissionInfo permInfo = mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid);

            if (permInfo == null)
                return false;

            foreach (Permissions perm in mApplicablePermissions)
            {
                if (PermissionCanBeGranted(permInfo, perm))
                {
                    return true;
                }
            }

            return false;
        }

        bool AnyPermissionCanBeDenied()
        {
            SEIDPermissionInfo permInfo = mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid);

            if (permInfo == null)
                return false;

            foreach (Permissions perm in mApplicablePermissions)
            {
                if (PermissionCanBeDenied(permInfo, perm))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Requires IsGranted for every applicable permission, including ones Grant all cannot
        /// change; an empty list gives true.
        /// </summary>
        bool AreAllGrantedOn()
        {
            SEIDPermissionInfo aclPermissions = mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid);

            foreach (Permissions perm in mApplicablePermissions)
            {
                if (!aclPermissions.IsGranted(perm))
                {
                    return false;
                }
            }

            return true;
        }

        bool AreAllDeniedOn()
        {
            SEIDPermissionInfo aclPermissions = mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid);

            foreach (Permissions perm in mApplicablePermissions)
            {
                if (!aclPermissions.IsDenied(perm))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Works as a toggle. When all are granted, it ungrants every permission that is editable
        /// in the grant column. Otherwise it grants those, and also clears the deny on each
        /// permission editable in the deny column. The button then shows the resulting all-granted
        /// state.
        /// </summary>
        void UpdateAllGrant()
        {
            SEIDPermissionInfo info = mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid);

            if (AreAllGrantedOn())
            {
                UpdateGrantedNotInherited(info, mApplicablePermissions, false);
            }
            else
            {
                UpdateGrantedNotInherited(info, mApplicablePermissions, true);
                UpdateDeniedNotInherited(info, mApplicablePermissions, false);
            }

            mPermissionsView.UpdateGrantAllPushButtonState(AreAllGrantedOn());
        }

        /// <summary>
        /// Same toggle as UpdateAllGrant with the grant and deny columns swapped.
        /// </summary>
        void UpdateAllDeny()
        {
            SEIDPermissionInfo info = mPermissionTable.GetSEIDPermissionInfo(mSelectedSeid);

            if (AreAllDeniedOn())
            {
                UpdateDeniedNotInherited(info, mApplicablePermissions, false);
            }
            else
            {
                UpdateDeniedNotInherited(info, mApplicablePermissions, true);
                UpdateGrantedNotInherited(info, mApplicablePermissions, false);
            }

            mPermissionsView.UpdateDenyAllPushButtonState(AreAllDeniedOn());
        }

        void OnAclInfoChanged()
        {
            mPermissionsDialogLogic.AclInfoChanged(mPermissionTable);
        }

        /// <summary>
        /// Skips permissions locked in the grant column, meaning inherited and not
        /// override-granted. With three permissions where only the second is inherited without an
        /// override, state true grants the first and third only.
        /// </summary>
        static void UpdateGrantedNotInherited(
            SEIDPermissionInfo info,
            IList applicablePermissions,
            bool state)
        {
            foreach (Permissions perm in applicablePermissions)
            {
                if (info.HasGrantedInheritance(perm) && !info.IsOverrideGranted(perm))
                    continue;

                if (state)
                    info.Grant(perm);
                else
                    info.UnGrant(perm);
            }
        }

        static void UpdateDeniedNotInherited(
            SEIDPermissionInfo info,
            IList applicablePermissions,
            bool state)
        {
            foreach (Permissions perm in applicablePermissions)
            {
                if (info.HasDeniedInheritance(perm) && !info.IsOverrideDenied(perm))
                    continue;

                if (state)
                    info.Deny(perm);
                else
                    info.UnDeny(perm);
            }
        }

        /// <summary>
        /// Inherited with an override gives true, inherited alone gives false, and not inherited
        /// gives true.
        /// </summary>
        static bool PermissionCanBeGranted(
            SEIDPermissionInfo info, Permissions perm)
        {
            return !(info.HasGrantedInheritance(perm) && !info.IsOverrideGranted(perm));
        }

        static bool PermissionCanBeDenied(
            SEIDPermissionInfo info, Permissions perm)
        {
            return !(info.HasDeniedInheritance(perm) && !info.IsOverrideDenied(perm));
        }

        readonly IPermissionsView mPermissionsView;

        /// <summary>
        /// Owner as last chosen here, starting from Initialize; used only to ignore choosing the
        /// same owner again.
        /// </summary>
        SEID mOwner;
        ArrayList mApplicablePermissions;
        SEID mSelectedSeid;
        PermissionsTable mPermissionTable;
        /// <summary>
        /// Null until FillPermissions first runs.
        /// </summary>
        PermissionCheckBoxes mCheckBoxes = null;
        PermissionsDialogLogic mPermissionsDialogLogic;
    }
}
