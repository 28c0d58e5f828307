/*
 * Works out the icon flags for a workspace tree node in three ways: from live checks on the path,
 * from properties already stored on the node, or from a status loader. Each starts from Private,
 * returns Private alone for nodes that are not loaded, adds an xlink flag when the node has one,
 * and then adds state flags in a fixed priority. FullPath joins the workspace root and a relative
 * path, and returns the root alone when the relative path is null or empty.
 */
using System;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Tree;
using Codice.Client.Commands.CheckIn;
using Codice.Client.Commands.Xlinks;
using Codice.Client.GameUI.Status;
using Codice.Client.GameUI.Trees;
using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.ThemeImages;
using Codice.Utils;
using PlasticGui;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer
{
    public static class FullPath
    {
        public static string Get(string wkPath, string relativePath)
        {
            if (String.IsNullOrEmpty(relativePath))
                return wkPath;

            return WorkspacePath.ConcatWorkspacePath(wkPath, relativePath);
        }
    }

    public class ItemIcon
    {
        public static ItemIconImageType GetFlagsFromPath(
            WorkspaceInfo wkInfo,
            ConfigurationTreeNode node,
            string path)
        {
            // Private is the base bit and every other flag is OR-ed onto it. The only exception is
            // the ignored case in GetFlagsFromStatus, which returns without it.
            ItemIconImageType icon = ItemIconImageType.Private;
            if (!node.IsLoaded)
                return icon;

            if (IsXLink(node))
            {
                // An xlink gets exactly one of these two flags, depending on whether it resolves.
                icon = icon | (IsUnresolvedXlink(node) ?
                    ItemIconImageType.Xlink_Unresolved : ItemIconImageType.Xlink);
            }

            bool isUnauthorizedCheckout;
            // A checkout without authorization counts as checked out too, as the first else-if
            // shows.
            bool isCheckout = PlasticGui.Plastic.API.IsCopied(wkInfo, path, out isUnauthorizedCheckout);

            // Only the first matching state is added, in this order: not on disk, copied, revision
            // checked out, changed, controlled, ignored. For example, a file that is checked out
            // but missing on disk gets only NotOnDisk.
            if (!IsOnDisk(path))
            {
                icon |= ItemIconImageType.NotOnDisk;
            }
            else if (isCheckout || isUnauthorizedCheckout)
            {
                icon |= ItemIconImageType.CheckedOut;
            }
            else if ((node.RevInfo != null) && (node.RevInfo.CheckedOut))
            {
                icon |= ItemIconImageType.CheckedOut;
            }
            else if (ConfigurationTreeNodeChangedStatus.IsChanged(node, path, wkInfo.IsDynamic))
            {
                icon |= ItemIconImageType.Changed;
            }
            else if (IsControlled(node))
            {
                icon |= ItemIconImageType.Controlled;
            }
            else if (FilterManager.Get().GetIgnoredFilter().IsIgnored(path))
            {
                icon |= ItemIconImageType.Ignored;
            }

            return icon;
        }

        /// <summary>
        /// Reads only fields of the node and touches neither disk nor filters, so NotOnDisk,
        /// Changed and Ignored never appear in its result.
        /// </summary>
        public static ItemIconImageType GetFlagsFromCalculatedProperties(ConfigurationTreeNode node)
        {
            ItemIconImageType icon = ItemIconImageType.Private;
            if (!node.IsLoaded)
                return icon;

            if (IsXLink(node))
            {
                icon = icon | (
                    IsUnresolvedXlink(node) ? ItemIconImageType.Xlink_Unresolved : ItemIconImageType.Xlink);
            }

            if ((node.RevInfo != null) && node.RevInfo.CheckedOut)
            {
                icon |= ItemIconImageType.CheckedOut;
            }
            else if (IsControlled(node))
            {
                icon |= ItemIconImageType.Controlled;
            }

            return icon;
        }

        public static ItemIconImageType GetFlagsFromStatus(
            ConfigurationTreeNode node,
            Explorer.StatusLoader statusLoader)
        {
            ItemIconImageType icon = ItemIconImageType.Private;
            if (!node.IsLoaded)
                return icon;

            if (IsXLink(node))
            {
                icon = icon | (IsUnresolvedXlink(node) ?
                    ItemIconImageType.Xlink_Unresolved : ItemIconImageType.Xlink);
            }

            // A null loader is handled the same way as a node the loader has no status for.
            LocalConfigurationNodeStatus status =
                statusLoader == null ? null : statusLoader.GetStatus(node);

            if (status == null)
            {
                // With no status, a node marked as added counts as checked out. The compound
                // assignment sets the flag and returns it in one step.
                if (node.IsAdded)
                    return icon |= ItemIconImageType.CheckedOut;

                if (IsControlled(node))
                    icon |= ItemIconImageType.Controlled;

                return icon;
            }

            // Ignored replaces every earlier flag, including Private and the xlink flag.
            if (status.IsIgnored)
                return ItemIconImageType.Ignored;

            // Locked and Retained add up and can join one later state flag. For example, a locked
            // and checked-out file gives Private | Locked | CheckedOut.
            if (status.IsLocked)
                icon |= ItemIconImageType.Locked;

            if (status.IsRetained)
                icon |= ItemIconImageType.Retained;

            if (status.IsNotOnDisk)
            {
                icon |= ItemIconImageType.NotOnDisk;
                return icon;
            }

            if (status.IsCheckedOut || status.IsCopied || status.IsReplaced || status.IsAdded)
            {
                icon |= ItemIconImageType.CheckedOut;
                return icon;
            }

            // OutOfDate takes priority over Changed, so a file that is both shows only OutOfDate.
            if (status.IsOutOfDate)
            {
                icon |= ItemIconImageType.OutOfDate;
                return icon;
            }
            if (status.IsChanged)
            {
                icon |= ItemIconImageType.Changed;
                return icon;
            }
            if (IsControlled(node))
            {
                icon |= ItemIconImageType.Controlled;
                return icon;
            }

            return icon;
        }

        static bool IsXLink(ConfigurationTreeNode node)
        {
            return node.Xlink != null;
        }

        static bool IsUnresolvedXlink(ConfigurationTreeNode node)
        {
            return ClientXlink.IsUnresolvedClientXlink((Xlink)node.Xlink);
        }

        static bool IsOnDisk(string path)
        {
            return BaseServices.IsOnDisk(path);
        }

        /// <summary>
        /// Private nodes are never controlled. Any other node counts as controlled only when it is
        /// loaded.
        /// </summary>
        static bool IsControlled(ConfigurationTreeNode node)
        {
            if (node is PrivateConfigurationTreeNode)
                return false;

            return node.IsLoaded;
        }
    }
}
