// Stand-in for MergeParameters of the client core (Codice.Client.BaseCommands.Merge): the kind of merge asked for.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Merge
{
    public class MergeParameters
    {
        public bool CherryPicking;
        public bool Subtractive;
        public bool Forced;
        public bool Interval;
        public MergeStrategy Strategy;
    }
}
