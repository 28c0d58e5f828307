// Stand-in for ChangeListInfo of the client core (Codice.Client.Commands): name, description and kind of a changelist.
namespace Codice.Client.Commands
{
    public class ChangeListInfo
    {
        public string Name;
        public string Description = string.Empty;
        public bool IsPersistent;
        public ChangeListType Type = ChangeListType.UserDefined;
    }
}
