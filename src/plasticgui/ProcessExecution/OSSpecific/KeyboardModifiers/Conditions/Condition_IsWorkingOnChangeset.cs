/*
 * True when the workspace's selector user information reports that it is set to a changeset.
 */
using Codice.CM.Common;

namespace PlasticGui.Help.Conditions
{
    public static class IsWorkingOnChangesetCondition
    {
        public static bool Evaluate(WorkspaceInfo wkInfo, IPlasticAPI api)
        {
            return api.GetSelectorUserInformation(wkInfo).IsChangeset;
        }
    }
}
