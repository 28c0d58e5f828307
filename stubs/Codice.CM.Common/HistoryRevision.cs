// Stand-in for HistoryRevision of the client core (Codice.CM.Common): one revision of an item's history.
namespace Codice.CM.Common
{
    public class HistoryRevision : RepObjectInfo
    {
        public enum DataAvailability
        {
            AVAILABLE,
            AVAILABLE_AS_PARTIAL_UP
        }

        public long ItemId;
        public long ChangeSet;
        public long BranchId;
        public long Size;
        public EnumRevisionType Type;
        public DataAvailability DataStatus = DataAvailability.AVAILABLE;
        public long ParentRevisionId;
        public string Hash;
    }
}
