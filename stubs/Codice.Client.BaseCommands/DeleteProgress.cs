// Stand-in for DeleteProgress of the client core (Codice.Client.BaseCommands), which is not part of this project.
namespace Codice.Client.BaseCommands
{
    public class DeleteProgress
    {
        public string CurrentItem;
        public int DeletedItems;
    }
}
