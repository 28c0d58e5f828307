// Stand-in for BaseRevSpec of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class BaseRevSpec : RepObjectSpec
    {
        public long revisionId;
    }
}
