/*
 * Builds the diff info that compares a workspace item with its previous revision. The revision is
 * identified by a spec combining the item's path and its node's changeset.
 */
using System.IO;

using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.BrowseRepository;
using PlasticGui.WorkspaceWindow.Diff;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public static class DiffInfoBuilder
    {
        public static DiffInfo GetSelectedDiffInfoForDiffWithPrevious(
            WorkspaceInfo wkInfo,
            ConfigurationTreeNode cfgNode,
            string fullPath)
        {
            // Requires cfgNode.RevInfo to be non-null. For example, path /wk/a.txt with changeset
            // text 12 gives rev:/wk/a.txt#cs:12.
            string revSpec = "rev:" + fullPath + "#cs:" + cfgNode.RevInfo.ChangesetToString();
            string basePath = revSpec;
            // The base is the file on disk when it exists; otherwise the revision spec itself is
            // used.
            if (File.Exists(fullPath))
                basePath = fullPath;
            string extension = Path.GetExtension(fullPath);
            return PlasticGui.Plastic.API.BuildDiffInfoForDiffWithPrevious(basePath, revSpec, fullPath, extension, wkInfo);
        }
    }
}
