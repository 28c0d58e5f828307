/*
 * Immutable lock state of one item: a flag set and the owner name.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class LockStatus
    {
        public bool IsLocked { get { return IsStatusSet(Statuses.Locked); } }
        public bool IsRetained { get { return IsStatusSet(Statuses.Retained); } }
        public string LockOwnerName { get { return mLockOwnerName; } }

        [Flags]
        internal enum Statuses
        {
            None = 0,
            Locked = 1,
            Retained = 2
        }

        internal LockStatus(Statuses status, string lockOwnerName)
        {
            mStatus = status;
            mLockOwnerName = lockOwnerName;
        }

        bool IsStatusSet(Statuses status)
        {
            // A flag counts as set only if all its bits are present. With status Locked (1),
            // IsLocked gives (1&1)==1, true, and IsRetained gives (1&2)=0≠2, false.
            return (mStatus & status) == status;
        }

        readonly Statuses mStatus;
        readonly string mLockOwnerName;
    }
}
