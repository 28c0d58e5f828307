// Stand-in for CheckinChangesDependenciesChecker of the client core (Codice.Client.BaseCommands): a change can't be
// checked in without the addition or move of the directory it is in.
using System.IO;

namespace Codice.Client.BaseCommands
{
    public class CheckinChangesDependenciesChecker : IChangesDependenciesChecker
    {
        public bool DependsOn(ChangeInfo change, ChangeInfo candidate)
        {
            return candidate.IsDirectory &&
                change.Path.StartsWith(candidate.Path + Path.DirectorySeparatorChar);
        }
    }
}
