// Stand-in for ApplyLocalChangesDependenciesChecker of the client core (Codice.Client.BaseCommands): a local change
// inside a directory needs the local change of that directory applied too.
using System.IO;

namespace Codice.Client.BaseCommands
{
    public class ApplyLocalChangesDependenciesChecker : IChangesDependenciesChecker
    {
        public bool DependsOn(ChangeInfo change, ChangeInfo candidate)
        {
            return candidate.IsDirectory &&
                change.Path.StartsWith(candidate.Path + Path.DirectorySeparatorChar);
        }
    }
}
