// Stand-in for the product's text diff library (Codice.CM.Client.Differences): the differences
// between two contents, each one a range of elements on the left and on the right.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences
{
    public class DiffCollection : List<Difference>
    {
    }
}
