// Stand-in for DefaultMovedMatchingOptions of the client core (Codice.Client.BaseCommands.SearchChanges): the moved-file
// matching of the API's check-in and shelve, with the defaults of the GUI's pending-changes preferences.
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands.SearchChanges
{
    public static class DefaultMovedMatchingOptions
    {
        public static MovedMatchingOptions Build()
        {
            MovedMatchingOptions result = new MovedMatchingOptions();
            result.AllowedChangesPerUnit = 0.10;
            result.bBinMatchingOnlySameExtension = true;
            return result;
        }
    }
}
