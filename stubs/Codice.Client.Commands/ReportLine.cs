// Stand-in for ReportLine of the client core (Codice.Client.Commands): an item an update could not write, and why.
namespace Codice.Client.Commands
{
    public class ReportLine
    {
        public string ItemPath;
        public string Message;
        public string Severity = "Warning";
        public System.DateTime TimeStamp = System.DateTime.Now;
        public bool IsFile = true;
        public bool IsUnresolvedXlink;
        public bool IsBadPath;
    }
}
