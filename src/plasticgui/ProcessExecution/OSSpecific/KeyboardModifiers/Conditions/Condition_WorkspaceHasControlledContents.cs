/*
 * True when the workspace tree fetched from the workspace root exists and has children, that is,
 * when the workspace holds controlled items.
 */
using Codice.CM.Common;

namespace PlasticGui.Help.Conditions
{
    public static class WorkspaceHasControlledContentsCondition
    {
        public static bool Evaluate(WorkspaceInfo wkInfo, IPlasticAPI api)
        {
            Codice.Client.Commands.WkTree.WorkspaceTreeNode treeRoot =
                api.GetWorkspaceTree(wkInfo, wkInfo.ClientPath);

            return treeRoot != null && treeRoot.HasChildren;
        }
    }
}
