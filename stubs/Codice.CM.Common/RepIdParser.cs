// Stand-in for RepIdParser of the client core (Codice.CM.Common): reads back a RepId written with ToString.
using System.Globalization;

namespace Codice.CM.Common
{
    public static class RepIdParser
    {
        public static RepId FromString(string repId)
        {
            return new RepId(int.Parse(repId, CultureInfo.InvariantCulture));
        }
    }
}
