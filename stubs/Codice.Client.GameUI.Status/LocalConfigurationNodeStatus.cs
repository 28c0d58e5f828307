// Stand-in for LocalConfigurationNodeStatus of the client core (Codice.Client.GameUI.Status), which is not part of this project.
namespace Codice.Client.GameUI.Status
{
    public class LocalConfigurationNodeStatus
    {
        public bool IsIgnored;
        public bool IsUnderUnresolvedXlink;
        public UnresolvedXlink UnresolvedXlink;
        public bool IsCannotMerge;
        public bool IsOutOfDate;
        public bool IsDeletedOnServer;
        public bool IsLocked;
        public string LockOwnerName;
        public bool IsRetained;
        public bool IsCheckedOut;
        public bool IsChanged;
        public bool IsCopied;
        public bool IsReplaced;
        public bool IsNotOnDisk;
        public bool IsAdded;
    }
}
