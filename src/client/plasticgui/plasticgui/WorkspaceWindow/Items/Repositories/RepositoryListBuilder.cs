/*
 * Converts repository info items into specs, adds a proposed spec if it is absent, and sorts the
 * result by display string ignoring case.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public static class RepositoryListBuilder
    {
        public static List<RepositorySpec> GetRepositories(
            IList repositoriesList,
            RepositorySpec proposedRepository)
        {
            // Every item must be a RepositoryInfo, because the foreach cast throws otherwise.
            List<RepositorySpec> result = new List<RepositorySpec>(repositoriesList.Count);

            foreach (RepositoryInfo repInfo in repositoriesList)
            {
                result.Add(repInfo.GetRepSpec());
            }

            // Contains relies on RepositorySpec equality, so a proposed spec that is already
            // listed is not added twice, and null is skipped.
            if (proposedRepository != null && !result.Contains(proposedRepository))
                result.Add(proposedRepository);

            result.Sort((x, y) => string.Compare(x.ToDisplayString(), y.ToDisplayString(),
                System.StringComparison.OrdinalIgnoreCase));

            return result;
        }
    }
}
