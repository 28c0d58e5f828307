// Stand-in for MovedMatchingOptions of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public class MovedMatchingOptions
    {
        public double AllowedChangesPerUnit;
        public bool bBinMatchingOnlySameExtension;
        public bool bTxtMatchingOnlySameExtension;
        public bool bPreferSameNameMatch;
    }
}
