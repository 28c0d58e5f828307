// Stand-in for SecurityMember of the client core (Codice.CM.Common): a user or group by name.
namespace Codice.CM.Common
{
    public class SecurityMember
    {
        public readonly string Name;

        public readonly bool IsGroup;

        public SecurityMember(string name, bool isGroup)
        {
            Name = name;
            IsGroup = isGroup;
        }
    }
}
