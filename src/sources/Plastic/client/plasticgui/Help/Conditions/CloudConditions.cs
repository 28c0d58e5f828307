/*
 * Builds the help conditions for the cloud view: the item count, whether a filter is typed, the
 * organization name, and whether the default server's license is other than the Personal edition.
 * Only the license check, which calls the API, goes through SecureCondition.Add; the rest are
 * plain Condition objects.
 */
using System.Collections.Generic;

namespace PlasticGui.Help.Conditions
{
    public static class CloudConditions
    {
        public static List<Condition> Get(
            int repositoriesCount,
            string currentFilter,
            string defaultServer,
            string organizationName,
            IPlasticAPI api)
        {
            List<Condition> result = new List<Condition>();

            result.Add(new Condition("view-items-count", repositoriesCount));

            // A null or empty filter counts as disabled.
            result.Add(new Condition(
                "filter-enabled",
                !string.IsNullOrEmpty(currentFilter)));

            SecureCondition.Add(
                "team-enterprise-edition",
                () => IsTeamEnterpriseEdition(defaultServer, api),
                result);

            result.Add(new Condition("cloud-organization-name", organizationName));

            return result;
        }

        static bool IsTeamEnterpriseEdition(string server, IPlasticAPI api)
        {
            return api.GetLicenseData(server).Edition !=
                Codice.CM.Common.EnumLicenseEdition.Personal;
        }
    }
}
