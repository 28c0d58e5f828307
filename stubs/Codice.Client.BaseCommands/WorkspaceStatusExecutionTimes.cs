// Stand-in for the status times of the client core (Codice.Client.BaseCommands): milliseconds spent by a status.
namespace Codice.Client.BaseCommands
{
    public class WorkspaceStatusExecutionTimes
    {
        public long Total;
        public long GettingChanges;
        public long ProcessingMoved;
        public long DownloadingMovedMatchCandidates;
        public long MatchingMoved;
        public long SplittingChanges;
    }
}
