/*
 * Keeps the users-and-groups list of a permissions dialog in step with the permissions panel and
 * the underlying PermissionsTable. Initialize must be called after construction, before any method
 * touches the table or the dialog logic. Adding a SEID creates an ACL entry with a default grant
 * set and queues it as an addition, unless it was queued for removal. The list is then refreshed
 * and the dialog logic notified. Removing skips inherited entries, refuses to empty the table and
 * queues removals the same way. The selected SEID is stored here and pushed to the permissions
 * view after each refresh.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class UsersGroupsViewLogic
    {
        PermissionsTable mPermissionTable;
        SEID mSelectedSeid;
        PermissionsDialogLogic mPermissionsDialogLogic;

        readonly IPermissionsView mPermissionsView;
        readonly IUsersGroupsView mUsersGroupsView;
        readonly IGuiMessage mGuiMessage;

        /// <summary>
        /// SEIDs added in this session; a SEID removed again before saving is dropped from here
        /// instead of being queued in SEIDsToRemove.
        /// </summary>
        ArrayList mSEIDsToAdd = new ArrayList();

        public UsersGroupsViewLogic(
            IPermissionsView permissionsView,
            IUsersGroupsView usersGroupsView,
            IGuiMessage guiMessage)
        {
            mPermissionsView = permissionsView;
            mUsersGroupsView = usersGroupsView;
            mGuiMessage = guiMessage;
        }

        public void Initialize(
            PermissionsTable permissionsTable, 
            PermissionsDialogLogic permissionsDialogLogic)
        {
            mPermissionTable = permissionsTable;
            mPermissionsDialogLogic = permissionsDialogLogic;
        }

        public void CleanSeidsToAdd()
        {
            mSEIDsToAdd.Clear();
        }

        public ICollection GetSeids()
        {
            return mPermissionTable.GetSEIDs();
        }

        public bool IsSelectedSeid(SEID seid)
        {
            if (mSelectedSeid == null)
                return false;

            return seid.Equals(mSelectedSeid);
        }

        public void SetSelectedSeid(SEID selectedSeid)
        {
            mSelectedSeid = selectedSeid;
        }

        public SEID GetSelectedSeid()
        {
            return mSelectedSeid;
        }

        /// <summary>
        /// The first item is selected only when the view has no selection. The finally block then
        /// passes mSelectedSeid, not the view's selection, to the permissions view, even when
        /// filling failed with a CmException.
        /// </summary>
        public void SetupFullDisplayInfo()
        {
            try
            {
                mUsersGroupsView.FillSeids(GetSeids());

                //already a selected seid
                if (mUsersGroupsView.GetSelectedSeid() != null)
                    return;

                mUsersGroupsView.SelectFirstItem();
            }
            catch (CmException e)
            {
                ExceptionsHandler.DisplayException(mGuiMessage, e);
            }
            finally
            {
                OnSelectedSeidChanged(true);
            }
        }

        public void OnAddSeid(SEID seid)
        {
            if (seid == null)
                return;

            // The selection is set before the entry is created, so an add rejected by AddACLEntry
            // still changes the stored selection, with no refresh.
            SetSelectedSeid(seid);

            if (!CreateNewEntry(seid))
                return;

            NewSeidToAdd(seid);

            SetupFullDisplayInfo();

            OnAclInfoChanged();
        }

        public void OnRemoveSeids(IList<SEID> seids)
        {
            foreach (SEID seid in seids)
            {
                // Inherited entries warn and are skipped. The one-entry check runs per SEID, so
                // removing all 3 of 3 entries removes two and shows the message for the third.
                if (IsInheritedEntry(seid))
                    continue;

                if (IsOnlyOneEntry())
                {
                    mGuiMessage.ShowMessage(
                        PlasticLocalization.GetString(PlasticLocalization.Name.MsgInformative),
                        PlasticLocalization.GetString(PlasticLocalization.Name.SecurityRepserverEntriesCannotBeEmpty),
                        GuiMessageType.Informative);
                    continue;
                }

                RemoveSeid(seid);
            }

            // Cleared so the permissions view is given no SEID after the refresh, whatever the
            // list view ends up selecting.
            mSelectedSeid = null;
            SetupFullDisplayInfo();
            OnAclInfoChanged();
        }

        /// <summary>
        /// After an operation, the stored selection is pushed unchanged. Otherwise the view's
        /// selection is adopted and pushed only when it differs from the stored one.
        /// </summary>
        public void OnSelectedSeidChanged(bool bAfterOperation)
        {
            if (bAfterOperation)
            {
                mPermissionsView.SetSelectedSeid(mSelectedSeid);
                return;
            }

            SEID selectedSeid = mUsersGroupsView.GetSelectedSeid();

            if (mSelectedSeid != null && mSelectedSeid.Equals(selectedSeid))
                return;

            mSelectedSeid = selectedSeid;
            mPermissionsView.SetSelectedSeid(selectedSeid);
        }

        void OnAclInfoChanged()
        {
            mPermissionsDialogLogic.AclInfoChanged(mPermissionTable);
        }

        bool CreateNewEntry(SEID selectedSeid)
        {
            AclEntry entry = new AclEntry();
            entry.Seid = selectedSeid;

            // Every new entry starts with the fixed grant set held in
            // NEW_ENTRY_GRANTED_PERMISSIONS.
            entry.Perm.AddGranted(NEW_ENTRY_GRANTED_PERMISSIONS);

            // A false result stops OnAddSeid before anything is queued, refreshed or reported.
            if (!mPermissionTable.AddACLEntry(entry))
                return false;
            else
                return true;
        }

        void NewSeidToAdd(SEID selectedSeid)
        {
            // Re-adding a SEID that was queued for removal cancels that removal instead of queuing
            // an addition.
            mPermissionTable.SetAllDirty(selectedSeid);

            if (mPermissionTable.SEIDsToRemove.Contains(selectedSeid))
            {
                mPermissionTable.SEIDsToRemove.Remove(selectedSeid);
                return;
            }

            mSEIDsToAdd.Add(selectedSeid);
        }

        bool IsOnlyOneEntry()
        {
            return mPermissionTable.GetSEIDs().Count == 1;
        }

        void RemoveSeid(SEID seid)
        {
            MarkSeidForRemoval(seid);
            mPermissionTable.RemoveACLEntry(seid);
        }

        void MarkSeidForRemoval(SEID seid)
        {
            // Mirrors NewSeidToAdd: removing a SEID that was only queued for addition cancels the
            // addition instead of queuing a removal.
            if (mSEIDsToAdd.Contains(seid))
            {
                mSEIDsToAdd.Remove(seid);
                return;
            }

            mPermissionTable.SEIDsToRemove.Add(seid);
        }

        bool IsInheritedEntry(SEID seid)
        {
            // A SEID not found among the table's own entries is treated as inherited and cannot be
            // removed here.
            if (mPermissionTable.SeidInEntries(seid))
                return false;

            mGuiMessage.ShowMessage(
                PlasticLocalization.GetString(PlasticLocalization.Name.MsgWarning),
                PlasticLocalization.GetString(PlasticLocalization.Name.PermissionsCantRemoveInheritedSeid),
                GuiMessageType.Warning);

            return true;
        }

        const Permissions NEW_ENTRY_GRANTED_PERMISSIONS = (Permissions)905969663;

        public interface IPermissionsView
        {
            void SetSelectedSeid(SEID seid);
        }

        public interface IUsersGroupsView
        {
            void FillSeids(ICollection seids);
            void SelectFirstItem();
            SEID GetSelectedSeid();
        }
    }
}
