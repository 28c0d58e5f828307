/*
 * Picks the Gluon configuration window title: a plain configuration title once the client
 * configuration exists, otherwise a welcome title for the Cloud or Team edition.
 */
using Codice.CM.Common;

namespace PlasticGui.Configuration
{
    public static class GluonConfigurationTitle
    {
        public static string Get(bool bIsClientConfConfigured, Edition edition)
        {
            if (bIsClientConfConfigured)
            {
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.GluonConfiguration);
            }

            // Any edition other than Cloud gets the Team Edition welcome text.
            return edition == Edition.Cloud ?
                PlasticLocalization.GetString(PlasticLocalization.Name.WelcomeToGluonCloudEdition) :
                PlasticLocalization.GetString(PlasticLocalization.Name.WelcomeToGluonTeamEdition);
        }
    }
}
