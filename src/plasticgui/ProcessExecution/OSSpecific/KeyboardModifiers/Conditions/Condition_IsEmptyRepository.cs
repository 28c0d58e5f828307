/*
 * Decides whether a repository is empty. A workspace whose loaded changeset is above zero is
 * treated as not empty. Otherwise it queries for changesets with parent 0, and no results or a
 * missing repository counts as empty.
 */
using System.Collections;

using Codice.CM.Common;

namespace PlasticGui.Help.Conditions
{
    public static class IsEmptyRepositoryCondition
    {
        public static bool Evaluate(
            WorkspaceInfo wkInfo, RepositorySpec repSpec, IPlasticAPI api)
        {
            if (wkInfo != null && api.GetLoadedChangeset(wkInfo) > 0)
                return false;

            try
            {
                QueryResult queryResult = api.FindQuery(
                    repSpec, "find changeset where parent = 0");

                if (queryResult.Result.Length == 0)
                    return true;

                return ((ICollection)queryResult.Result[0]).Count == 0;
            }
            catch (CmException ex)
            {
                if (ex.KeyMessage == "REP_NOT_FOUND")
                    return true;
                // Any other CmException is rethrown with its stack intact.
                throw;
            }
        }
    }
}
