// Stand-in for DirectoryConflictUserInfo of the client core (Codice.Client.BaseCommands.Merge): what a directory
// conflict is, told to the user.
namespace Codice.Client.BaseCommands.Merge
{
    public class DirectoryConflictUserInfo
    {
        public string Title;
        public string Description;
    }
}
