// Stand-in for HistoryRevision of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class HistoryRevision
    {
        public RepId RepId;

        public long Id;
    }
}
