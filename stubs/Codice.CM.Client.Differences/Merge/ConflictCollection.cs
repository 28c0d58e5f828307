// Stand-in for the product's text diff library (Codice.CM.Client.Differences.Merge): the text
// conflicts of a merge (FileConflict items).
using System.Collections;

namespace Codice.CM.Client.Differences.Merge
{
    public class ConflictCollection
    {
        public ArrayList Conflicts = new ArrayList();
    }
}
