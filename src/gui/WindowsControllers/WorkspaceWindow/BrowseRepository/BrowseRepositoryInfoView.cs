/*
 * Turns a repository tree node into the text shown in each column of the repository browser, and
 * decides whether a node counts as a directory. GetColumnText dispatches on the column's localized
 * header text to the per-column helpers. BrowseRepositoryViewComparer calls several of the same
 * helpers, so those columns sort on the text the user sees. Branch names come from a cache, user
 * names and xlink types from the Plastic API, and the date format from client config.
 */
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.Client.BaseCommands;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public static class BrowseRepositoryInfoView
    {
        /// <summary>
        /// The root node has an empty name, so it is shown as "/". A null name is treated the same
        /// way.
        /// </summary>
        internal static string GetName(TreeNode node)
        {
            string name = node.Name;

            if (string.IsNullOrEmpty(name))
                return "/";

            return name;
        }

        /// <summary>
        /// Xlink nodes show the xlink's type text instead of a revision type. For other nodes, the
        /// revision type is mapped to a localization key, which is then translated.
        /// </summary>
        internal static string GetNodeType(TreeNode node)
        {
            if (XlinkTreeNode.IsXlinkNode(node))
                return Plastic.API.GetXlinkTypeString(XlinkTreeNode.GetXlink(node));

            return PlasticLocalization.GetString(GetTypeString(node.RevInfo.Type));
        }

        /// <summary>
        /// Reads only the cached branch name and returns an empty string when it is not loaded yet.
        /// It never starts a load itself; BrowseRepositoryTree queues loads as nodes are built or
        /// looked up.
        /// </summary>
        internal static string GetBranchName(TreeNode node, RepositorySpec repSpec)
        {
            string branchName;

            if (!BranchInfoCache.TryGetCachedBranchName(
                    repSpec, node.RevInfo.BranchId, out branchName))
            {
                return string.Empty;
            }
            return branchName;
        }

        internal static string GetOwner(string server, TreeNode node)
        {
            return Plastic.API.GetUserName(server, node.RevInfo.Owner);
        }

        internal static string GetTimeStampString(TreeNode node)
        {
            // Builds a composite format string around the configured date format. The doubled
            // braces escape to literal ones, so a configured format of "yyyy-MM-dd" produces
            // "{0:yyyy-MM-dd}".
            string format = string.Format("{{0:{0}}}",
                ClientConfig.Get().GetClientConfigData().
                    FindOutputDateFormat);

            // RevInfo must be a RepObjectInfo for the cast to succeed. Its UTC time stamp is
            // converted to the machine's local time before formatting.
            return string.Format(
                format, ((RepObjectInfo)node.RevInfo).UtcTimeStamp.ToLocalTime());
        }

        internal static string GetRepository(RepositorySpec repSpec)
        {
            return repSpec.ToDisplayString();
        }

        /// <summary>
        /// Xlink nodes are treated as directories here. This makes BuildTree descend into them,
        /// puts them among folders when sorting by name, and gives them no size text.
        /// </summary>
        public static bool IsDirectory(TreeNode node)
        {
            return node.IsDirectory() ||
                   XlinkTreeNode.IsXlinkNode(node);
        }

        /// <summary>
        /// The identifier is compared against the current localized column header text, so callers
        /// must pass the header exactly as localized. An identifier that matches no column yields
        /// an empty string.
        /// </summary>
        public static string GetColumnText(
            TreeNode node, RepositorySpec repSpec, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
            {
                return GetName(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                return GetSizeString(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn))
            {
                return GetNodeType(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return GetBranchName(node, repSpec);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                return GetChangeset(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return GetOwner(repSpec.Server, node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                return GetTimeStampString(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
            {
                return GetRepository(repSpec);
            }

            return string.Empty;
        }

        /// <summary>
        /// Directories, xlinks and zero-byte files all show an empty size cell. Other sizes are
        /// formatted by BaseServices.GetFileSizeStr.
        /// </summary>
        static string GetSizeString(TreeNode node)
        {
            if (IsDirectory(node))
                return string.Empty;

            long nSize = node.RevInfo.Size;

            if (nSize == 0)
                return string.Empty;

            return BaseServices.GetFileSizeStr(nSize);
        }

        static string GetChangeset(TreeNode node)
        {
            return node.RevInfo.Changeset.ToString();
        }

        /// <summary>
        /// Any revision type not listed maps to the Unknown label.
        /// </summary>
        static PlasticLocalization.Name GetTypeString(EnumRevisionType type)
        {
            switch (type)
            {
                case EnumRevisionType.Binary:  return PlasticLocalization.Name.BinaryFile;
                case EnumRevisionType.Directory: return PlasticLocalization.Name.Directory;
                case EnumRevisionType.enLink: return PlasticLocalization.Name.LinkFile;
                case EnumRevisionType.Text: return PlasticLocalization.Name.TextFile;
                default: return PlasticLocalization.Name.Unknown;
            }
        }
    }
}
