// Stand-in for LockInfo of the client core (Codice.CM.Common): a lock the server holds on an item of a repository.
using System;

namespace Codice.CM.Common
{
    public class LockInfo
    {
        public enum LockStatus
        {
            Locked,
            Granted
        }

        public RepId RepId;
        public Guid ItemGuid;
        public string CmPath;
        public string SEIDData;
        public long HolderBranchId;
        public long DestinationBranchId;
        public long UtcTicks;
        public LockStatus Status;
    }
}
