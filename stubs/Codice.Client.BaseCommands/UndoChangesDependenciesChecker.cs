// Stand-in for UndoChangesDependenciesChecker of the client core (Codice.Client.BaseCommands): undoing a directory
// change undoes the changes inside it too.
using System.IO;

namespace Codice.Client.BaseCommands
{
    public class UndoChangesDependenciesChecker : IChangesDependenciesChecker
    {
        public bool DependsOn(ChangeInfo change, ChangeInfo candidate)
        {
            return change.IsDirectory &&
                candidate.Path.StartsWith(change.Path + Path.DirectorySeparatorChar);
        }
    }
}
