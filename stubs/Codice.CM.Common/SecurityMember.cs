// Stand-in for SecurityMember of the client core (Codice.CM.Common): a user or group of a server.
namespace Codice.CM.Common
{
    public class SecurityMember
    {
        public readonly SEID Seid;
        public readonly string Name;
        public readonly bool IsGroup;

        public SecurityMember(string name, bool isGroup)
            : this(new SEID(name), name, isGroup)
        {
        }

        public SecurityMember(SEID seid, string name, bool isGroup)
        {
            Seid = seid;
            Name = name;
            IsGroup = isGroup;
        }
    }
}
