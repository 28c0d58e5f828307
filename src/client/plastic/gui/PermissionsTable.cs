/*
 * Keeps the editable permission state for each security identity (SEID) in a permissions dialog,
 * and mirrors added and removed entries into the ACL being edited. The constructor creates one
 * SEIDPermissionInfo row per calculated entry. It then walks the ACL and, recursively, every ACL
 * in its Inheritance chain, marking on those rows which permissions arrive through inheritance and
 * from which object spec. AddACLEntry and RemoveACLEntry keep the AclInfo.Entries array and the
 * row table in step. The owner field records a pending owner change until OwnerChanged clears it.
 */
using System.Collections;

using Codice.CM.Common;
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class PermissionsTable
    {
        /// <summary>
        /// Keyed by SEID with SEIDPermissionInfo values; Hashtable.Add throws on a duplicate key,
        /// so calculatedPermissions must not repeat a SEID.
        /// </summary>
        Hashtable mTable;
        AclInfo mACL = null;
        /// <summary>
        /// Pending owner; null means no owner change is waiting.
        /// </summary>
        SEID mOwner = null;
        ArrayList mSEIDsToRemove = new ArrayList();

        public PermissionsTable(
            AclInfo acl,
            AclEntry[] calculatedPermissions,
            bool bIsInherited,
            string serverName,
            WorkspaceInfo defaultWorkspace,
            IList applicablePermissions,
            IGuiMessage guiMessage)
        {
            mTable = new Hashtable();
            mACL = acl;
            // Must be set before CalculateInheritedPermissions runs, because that method reads it
            // to build the inheritance spec.
            mWkInfo = defaultWorkspace;
            mGuiMessage = guiMessage;

            if (calculatedPermissions != null)
            {
                foreach (AclEntry aclEntry in calculatedPermissions)
                {
                    SEIDPermissionInfo seidPermissionInfo = new SEIDPermissionInfo(
                        aclEntry.Perm, guiMessage);
                    mTable.Add(aclEntry.Seid, seidPermissionInfo);
                }
            }

            // Runs after the table is filled because it only updates rows that already exist; it
            // never creates them.
            CalculateInheritedPermissions(
                acl, bIsInherited, mTable, serverName, applicablePermissions);
        }

        /// <summary>
        /// Returns false if the SEID is already in the ACL entries or in the table. Otherwise it
        /// appends the entry at the end of a copy of Entries that is one longer, and adds its row.
        /// With 2 entries, a new array of 3 is made, indexes 0 and 1 are copied, and the new entry
        /// goes at index 2.
        /// </summary>
        public bool AddACLEntry(AclEntry newEntry)
        {
            int nCount = mACL.Entries != null ? mACL.Entries.Length : 0;

            // just in case we already added this
            if (mACL.Entries != null)
            {
                foreach (AclEntry entry in mACL.Entries)
                    if (entry.Seid.Equals(newEntry.Seid))
                        return false;
            }

            if (mTable[newEntry.Seid] != null)
                return false;

            AclEntry[] newEntries = new AclEntry[nCount + 1];
            if (nCount > 0)
            {
                mACL.Entries.CopyTo(newEntries, 0);
            }
            newEntries[newEntries.Length - 1] = newEntry;

            mACL.Entries = newEntries;

            mTable.Add(newEntry.Seid, new SEIDPermissionInfo(newEntry.Perm, mGuiMessage));

            return true;
        }

        /// <summary>
        /// Expects Entries to be non-null and to contain the SEID, since the new array is one
        /// shorter and items after the match shift left by one. Removing B from [A, B, C] copies A
        /// to 0, skips B, then writes C to 1. The table row is dropped as well.
        /// </summary>
        public void RemoveACLEntry(SEID entry)
        {
            AclEntry[] newEntries = new AclEntry[mACL.Entries.Length - 1];

            bool bFound = false;
            for (int i = 0; i < mACL.Entries.Length; i++)
            {
                if (mACL.Entries[i].Seid.Equals(entry))
                {
                    bFound = true;
                }
                else
                {
                    if (!bFound)
                    {
                        newEntries[i] = mACL.Entries[i];
                    }
                    else
                    {
                        newEntries[i - 1] = mACL.Entries[i];
                    }
                }
            }

            mACL.Entries = newEntries;

            mTable.Remove(entry);
        }

        public ICollection GetSEIDs()
        {
            // Returns the Hashtable's live key collection, so it reflects later adds and removes.
            return mTable.Keys;
        }

        public SEIDPermissionInfo GetSEIDPermissionInfo(SEID seid)
        {
            return mTable[seid] as SEIDPermissionInfo;
        }

        public void ChangeOwner(SEID owner)
        {
            mOwner = owner;
        }

        public bool IsChangedOwner()
        {
            return (mOwner != null);
        }

        public void OwnerChanged()
        {
            mOwner = null;
        }

        public SEID GetOwner()
        {
            return mOwner;
        }

        public bool SeidInEntries(SEID seid)
        {
            if (mACL.Entries == null)
                return false;

            foreach (AclEntry entry in mACL.Entries)
            {
                if (entry.Seid.Equals(seid))
                {
                    return true;
                }
            }

            return false;
        }

        public void SetAllDirty(SEID seid)
        {
            SEIDPermissionInfo info = GetSEIDPermissionInfo(seid);

            if (info != null)
            {
                info.IsDirty = true;
            }
        }

        /// <summary>
        /// bGranted picks the grant or deny column and bEnabled picks set or clear. The four
        /// combinations map to Grant, UnGrant, Deny and UnDeny over the given permission set; a
        /// SEID with no row is ignored.
        /// </summary>
        public void SetAll(
            SEID seid,
            bool bGranted,
            bool bEnabled,
            Permissions applicablePermissions)
        {
            SEIDPermissionInfo info = GetSEIDPermissionInfo(seid);

            if (info == null)
                return;

            if (bGranted)
            {
                if (bEnabled)
                    info.Grant(applicablePermissions);
                else
                    info.UnGrant(applicablePermissions);
            }
            else
            {
                if (bEnabled)
                    info.Deny(applicablePermissions);
                else
                    info.UnDeny(applicablePermissions);
            }
        }

        /// <summary>
        /// Exposes the list itself rather than a copy; CleanRemovedSeids empties it.
        /// </summary>
        public ArrayList SEIDsToRemove { get { return mSEIDsToRemove; } }

        public void CleanRemovedSeids()
        {
            mSEIDsToRemove.Clear();
        }

        /// <summary>
        /// Sets inheritance marks only when bIsInherited is true. The top-level call passes the
        /// caller's flag, but every recursive call passes true, so entries of ancestor ACLs always
        /// mark inheritance. Each entry's SEID is looked up among the rows built by the
        /// constructor.
        /// </summary>
        void CalculateInheritedPermissions(
            AclInfo acl,
            bool bIsInherited,
            Hashtable permissionsTable,
            string serverName,
            IList applicablePermissions)
        {
            if (acl == null)
                return;

            // CALCULATE
            if (acl.Entries != null)
            {
                SpecGenerator generator = new SpecGenerator();

                // The spec of the object that created this ACL is computed once per level. It is
                // recorded as the source of each inherited grant or deny.
                string sSpec = generator.GetSpecFromObjectInfo(
                    serverName, acl.CreatorObject, mWkInfo,
                    CmConnection.Get().UnityOrgResolver);

                foreach (AclEntry aclEntry in acl.Entries)
                {
                    SEIDPermissionInfo seidPermissionInfo = permissionsTable[aclEntry.Seid] as SEIDPermissionInfo;

                    foreach (Permissions perm in applicablePermissions)
                    {
                        if (bIsInherited)
                        {
                            if (aclEntry.Perm.AreGranted(perm))
                            {
                                seidPermissionInfo.SetGrantedInheritance(perm, sSpec);
                            }

                            if (aclEntry.Perm.AreDenied(perm))
                            {
                                seidPermissionInfo.SetDeniedInheritance(perm, sSpec);
                            }

                            if (aclEntry.Perm.AreOverrideGranted(perm))
                            {
                                seidPermissionInfo.AddOverrideGranted(perm);
                            }

                            if (aclEntry.Perm.AreOverrideDenied(perm))
                            {
                                seidPermissionInfo.AddOverrideDenied(perm);
                            }
                        }
                    }
                }
            }

            if (acl.Inheritance != null && acl.Inheritance.Length != 0)
            {
                // Recurses depth-first after this level's entries, so nearer ACLs are processed
                // before their ancestors.
                foreach (AclInfo inheritedAcl in acl.Inheritance)
                {
                    CalculateInheritedPermissions(
                        inheritedAcl, true, permissionsTable,
                        serverName, applicablePermissions);
                }
            }
        }

        readonly IGuiMessage mGuiMessage;
        WorkspaceInfo mWkInfo;
    }
}
