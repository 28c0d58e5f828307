/*
 * Picks a repository name not already taken by appending an increasing numeric suffix.
 */
using System.Collections.Generic;

namespace PlasticGui
{
    public static class RepositoryNameChecker
    {
        public static string GetNonExistingRepositoryName(string proposedName, IEnumerable<string> repositoryNames)
        {
            // Default string comparer, so the check is case-sensitive: "Repo" does not clash with
            // "repo".
            HashSet<string> existingNames = new HashSet<string>(repositoryNames);

            string result = proposedName;
            // Suffixes start at 2: if "a" and "a_2" exist, the loop tries "a_2", then returns
            // "a_3".
            int counter = 2;
            while (existingNames.Contains(result))
            {
                result = proposedName + "_" + counter;
                counter++;
            }
            return result;
        }
    }
}
