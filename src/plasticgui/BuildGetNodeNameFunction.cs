/*
 * Builds delegates that map a node or row to the path string that identifies it, with one factory
 * for each node type: pending changes, incoming changes, merge changes, error messages and report
 * lines. Each delegate returns null when the node is null or is not of the expected type.
 * BuildMetaPairFinderFunction treats that null as having no name, so such a node is never paired.
 */
using PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.PendingChanges;

using Codice.CM.Common;
using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow
{
    public static class BuildGetNodeNameFunction
    {
        public static System.Func<IPlasticTreeNode, string> ForPendingChangeInfo()
        {
            return delegate(IPlasticTreeNode node)
            {
                // The as cast yields null for any other IPlasticTreeNode implementation, so nodes
                // of other kinds get no name.
                PendingChangeInfo pendingChangeInfo = node as PendingChangeInfo;
                if (pendingChangeInfo == null)
                    return null;
                return pendingChangeInfo.Item;
            };
        }

        public static System.Func<IPlasticTreeNode, string> ForIncomingChangeInfo()
        {
            return delegate(IPlasticTreeNode node)
            {
                // As above, only IncomingChangeInfo nodes produce a path; every other node type
                // yields null.
                IncomingChangeInfo incomingChangeInfo = node as IncomingChangeInfo;
                if (incomingChangeInfo == null)
                    return null;
                return incomingChangeInfo.GetPath();
            };
        }

        public static System.Func<IPlasticTreeNode, string> ForMergeChangeInfo()
        {
            return delegate(IPlasticTreeNode node)
            {
                MergeChangeInfo mergeChangeInfo = node as MergeChangeInfo;
                if (mergeChangeInfo == null)
                    return null;
                return mergeChangeInfo.GetPath();
            };
        }

        /// <summary>
        /// The parameter is already typed here, so no type test is needed and only a null entry is
        /// guarded.
        /// </summary>
        public static System.Func<ErrorMessage, string> ForErrorMessage()
        {
            return delegate(ErrorMessage node)
            {
                if (node == null)
                    return null;
                return node.Path;
            };
        }

        public static System.Func<ReportLine, string> ForReportLine()
        {
            return delegate(ReportLine node)
            {
                if (node == null)
                    return null;
                return node.ItemPath;
            };
        }
    }
}
