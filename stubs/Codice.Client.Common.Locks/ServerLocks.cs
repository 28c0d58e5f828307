// Stand-in for ServerLocks of the client core (Codice.Client.Common.Locks), which is not part of this project.
namespace Codice.Client.Common.Locks
{
    public static class ServerLocks
    {
        public class ForWorkingBranchOnRepoByItem
        {
        }
    }
}
