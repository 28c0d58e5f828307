// Stand-in for ChangeTypesOperator of the client core (Codice.Client.BaseCommands): flag tests on change types.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class ChangeTypesOperator
    {
        public static bool ContainsAny(ChangeTypes types, ChangeTypes wanted)
        {
            return (types & wanted) != 0;
        }

        public static bool AreAllSet(ChangeTypes types, ChangeTypes wanted)
        {
            return (types & wanted) == wanted;
        }

        public static bool ContainsOther(ChangeTypes types, ChangeTypes wanted)
        {
            return (types & wanted) != 0;
        }
    }
}
