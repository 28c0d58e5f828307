/*
 * Builds the help conditions for the workspace configuration view: whether the workspace's
 * repository is empty and whether the workspace has controlled contents. Each one is wrapped for
 * SecureCondition.Add.
 */
using System.Collections.Generic;

using PlasticGui.Help;
using PlasticGui.Help.Conditions;

using Codice.CM.Common;

namespace PlasticGui.Gluon.Help.Conditions
{
    public static class WorkspaceConfigurationConditions
    {
        public static List<Condition> Get(
            WorkspaceInfo wkInfo,
            IPlasticAPI api)
        {
            List<Condition> result = new List<Condition>();

            // The repository spec is looked up inside the lambda, so it is resolved only when the
            // condition is evaluated.
            SecureCondition.Add("repository-empty",
                () => IsEmptyRepositoryCondition.Evaluate(
                    wkInfo,
                    api.GetRepositorySpec(wkInfo),
                    api),
                result);

            SecureCondition.Add("gluon-workspace-is-configured",
                () => WorkspaceHasControlledContentsCondition.Evaluate(wkInfo, api),
                result);

            return result;
        }
    }
}
