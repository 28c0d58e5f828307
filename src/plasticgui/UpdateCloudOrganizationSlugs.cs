/*
 * Collects genesis organization id and slug pairs from an organizations response and passes them
 * to the API as two parallel lists.
 */
using System.Collections.Generic;

using Codice.Client.Common.WebApi.Responses;

namespace PlasticGui
{
    public static class UpdateCloudOrganizationSlugs
    {
        public static void For(IPlasticAPI plasticApi, OrganizationsResponse response)
        {
            List<string> genesisOrgIds = new List<string>();
            List<string> slugs = new List<string>();

            foreach (OrganizationsResponse.OrganizationInformation info in response.OrganizationInfo.Values)
            {
                // An entry missing either value is skipped as a whole, so both lists stay the same
                // length and index i of one matches index i of the other.
                if (string.IsNullOrEmpty(info.GenesisOrganizationId) || string.IsNullOrEmpty(info.Slug))
                    continue;

                genesisOrgIds.Add(info.GenesisOrganizationId);
                slugs.Add(info.Slug);
            }

            plasticApi.SetUnityOrganizationsSlugData(genesisOrgIds, slugs);
        }
    }
}
