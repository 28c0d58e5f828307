// Stand-in for ResolvedUser of the client core (Codice.Client.Common), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class ResolvedUser
    {
        public ResolvedUser(SEID seid, string name)
        {
            Seid = seid;
            Name = name;
        }

        public readonly SEID Seid;
        public readonly string Name;

        public SEID User { get { return Seid; } }
    }
}
