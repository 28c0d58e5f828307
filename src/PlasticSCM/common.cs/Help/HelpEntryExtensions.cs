/*
 * Tells whether a HelpEntry is one of eight fixed "frustration" entries, four for Plastic and four
 * for Gluon.
 */
namespace PlasticGui.Help
{
    public static class HelpEntryExtensions
    {
        public static bool IsFrustration(this HelpEntry entry)
        {
            // Any HelpEntry value not listed here falls through to false.
            switch(entry)
            {
                case HelpEntry.PlasticPendingChangesFrustrationFilter:
                case HelpEntry.PlasticPendingChangesFrustrationRefreshNoFilter:
                case HelpEntry.PlasticQueryViewsFrustrationCustomQuery:
                case HelpEntry.PlasticFrustrationFilterEnabled:
                case HelpEntry.GluonPendingChangesFrustrationFilter:
                case HelpEntry.GluonPendingChangesFrustrationRefreshNoFilter:
                case HelpEntry.GluonFrustrationFilterEnabled:
                case HelpEntry.GluonQueryViewsFrustrationCustomQuery:
                    return true;
            }

            return false;
        }
    }
}
