/*
 * Returns the names of an organization's project-type repositories, as listed by the given API,
 * sorted.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CloudEdition.Organizations
{
    public static class GetProjectNames
    {
        public static List<string> FromOrganization(IPlasticAPI plasticApi, string organization)
        {
            List<string> result = plasticApi.GetAllRepositories(
                organization, true, RepositoryType.Project).ConvertAll(project => project.Name);

            // Sort uses the default string comparer, which is culture-sensitive.
            result.Sort();
            return result;
        }
    }
}
