// Stand-in for MarkerExtendedInfo of the client core (Codice.CM.Common): a label with the branch of its changeset.
namespace Codice.CM.Common
{
    public class MarkerExtendedInfo : MarkerInfo
    {
        public long BranchId { get; set; }

        public string BranchName { get; set; }
    }
}
