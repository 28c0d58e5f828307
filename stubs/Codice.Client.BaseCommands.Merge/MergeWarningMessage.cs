// Stand-in for MergeWarningMessage of the client core (Codice.Client.BaseCommands.Merge): a warning about a change a
// merge discarded.
namespace Codice.Client.BaseCommands.Merge
{
    public class MergeWarningMessage
    {
        public string Severity;
        public string Message;
    }
}
