// Stand-in for DirectoryConflictAction of the client core (Codice.Client.BaseCommands.Merge): a way to solve a
// directory conflict, as offered to the user.
using Codice.CM.Common.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public class DirectoryConflictAction
    {
        public DirectoryConflictAction(DirectoryConflictResolveActions actionKind, string description)
        {
            ActionKind = actionKind;
            Description = description;
        }

        public readonly DirectoryConflictResolveActions ActionKind;
        public readonly string Description;
    }
}
