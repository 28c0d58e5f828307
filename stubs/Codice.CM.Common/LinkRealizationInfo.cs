// Stand-in for LinkRealizationInfo of the client core (Codice.CM.Common): a merge link and the changeset it comes from.
namespace Codice.CM.Common
{
    public class LinkRealizationInfo
    {
        public ChangesetInfo SourceObject;
    }
}
