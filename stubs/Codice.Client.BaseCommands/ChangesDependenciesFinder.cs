// Stand-in for ChangesDependenciesFinder of the client core (Codice.Client.BaseCommands): the candidate changes the
// selected changes depend on.
using System.Collections.Generic;

namespace Codice.Client.BaseCommands
{
    public class ChangesDependenciesFinder
    {
        public ChangesDependenciesFinder(IChangesDependenciesChecker checker)
        {
            mChecker = checker;
        }

        public IList<ChangeDependencies> GetDependencies(
            List<ChangeInfo> changes, List<ChangeInfo> dependenciesCandidates)
        {
            List<ChangeDependencies> result = new List<ChangeDependencies>();

            foreach (ChangeInfo change in changes)
            {
                ChangeDependencies dependencies = new ChangeDependencies();
                dependencies.Change = change;
                dependencies.Dependencies = dependenciesCandidates.FindAll(
                    candidate => mChecker.DependsOn(change, candidate));

                if (dependencies.Dependencies.Count > 0)
                    result.Add(dependencies);
            }

            return result;
        }

        readonly IChangesDependenciesChecker mChecker;
    }
}
