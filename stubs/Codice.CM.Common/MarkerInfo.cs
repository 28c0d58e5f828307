// Stand-in for MarkerInfo of the client core (Codice.CM.Common): a label on a changeset.
namespace Codice.CM.Common
{
    public class MarkerInfo : RepObjectInfo
    {
        public string Name { get; set; }

        public long Changeset { get; set; }

    }
}
