/*
 * Turns a workspace's selector into display text and into a Data record for the top bar. Selector
 * lookups go through one wrapper that logs errors and falls back to the empty selector
 * information. The repository spec string is split at the @ separator into repository name and
 * server, and unknown fills any gap.
 */
using System;

using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Topbar
{
    public static class WorkspaceStatusString
    {
        public const string Separator = "@";
        /// <summary>
        /// Read-only record of the working object, its repository and server, the workspace name
        /// and path, and flags telling the object kind.
        /// </summary>
        public class Data
        {
            public readonly string ObjectName;
            public readonly string ObjectSpec;
            public readonly string RepositoryName;
            public readonly string Server;
            public readonly string WorkspaceName;
            public readonly string WorkspacePath;
            public readonly bool IsChangeset;
            public readonly bool IsShelve;
            public readonly bool IsLabel;
            public readonly bool IsBranch;

            public Data(
                string objectName,
                string objectSpec,
                string repositoryName,
                string server,
                string workspaceName,
                string workspacePath,
                bool isChangeset,
                bool isShelve,
                bool isLabel,
                bool isBranch)
            {
                ObjectName = objectName;
                ObjectSpec = objectSpec;
                RepositoryName = repositoryName;
                Server = server;
                WorkspaceName = workspaceName;
                WorkspacePath = workspacePath;
                IsChangeset = isChangeset;
                IsShelve = isShelve;
                IsLabel = isLabel;
                IsBranch = isBranch;
            }

            public static Data BuildUnknown(WorkspaceInfo wkInfo)
            {
                // Every selector field is unknown and all kind flags are false; the name and path
                // still come from the workspace when there is one.
                return new Data(UNKNOWN, UNKNOWN,
                    UNKNOWN, UNKNOWN,
                    wkInfo != null ? wkInfo.Name : UNKNOWN,
                    wkInfo != null ? wkInfo.ClientPath : UNKNOWN,
                    false, false, false, false);
            }
        }

        public static string Get(WorkspaceInfo wkInfo)
        {
            SelectorInformation selectorUserInfo = GetSelectorUserInformation(wkInfo);

            // The object name is lowercased before it fills the status template.
            return PlasticLocalization.GetString(PlasticLocalization.Name.StatusInfo,
                selectorUserInfo.GetObjectName().ToLower(),
                selectorUserInfo.GetObjectSpec(),
                selectorUserInfo.RepSpec);
        }

        public static string GetTitle(WorkspaceInfo wkInfo)
        {
            SelectorInformation selectorUserInfo = GetSelectorUserInformation(wkInfo);

            return PlasticLocalization.GetString(PlasticLocalization.Name.MainWindowTitle,
                wkInfo.Name,
                wkInfo.ClientPath,
                selectorUserInfo.GetObjectName(),
                selectorUserInfo.GetObjectSpec(),
                selectorUserInfo.RepSpec);
        }

        public static Data GetSelectorData(WorkspaceInfo wkInfo)
        {
            // A null workspace gives the all-unknown record without any lookup.
            if (wkInfo == null)
                return Data.BuildUnknown(wkInfo);

            SelectorInformation selectorUserInfo = GetSelectorUserInformation(wkInfo);
            if (selectorUserInfo == null)
                return Data.BuildUnknown(wkInfo);

            string selObjectName = selectorUserInfo.GetObjectName();
            string selObjectSpec = selectorUserInfo.GetObjectSpec();

            // An empty object name or spec becomes unknown, the repository and server come from
            // the splitters below, and a temporary workspace gets a null path instead of its
            // client path.
            return new Data(
                string.IsNullOrEmpty(selObjectName) ? UNKNOWN : selObjectName,
                string.IsNullOrEmpty(selObjectSpec) ? UNKNOWN : selObjectSpec,
                GetRepositoryName(selectorUserInfo.RepSpec),
                GetServer(selectorUserInfo.RepSpec),
                wkInfo.Name,
                wkInfo.IsTemporary ? null : wkInfo.ClientPath,
                selectorUserInfo.IsChangeset,
                selectorUserInfo.IsShelve,
                selectorUserInfo.IsLabel,
                selectorUserInfo.IsBranch);
        }

        static SelectorInformation GetSelectorUserInformation(WorkspaceInfo wkInfo)
        {
            try
            {
                // Any exception is logged and turned into SelectorInformation.Empty, so the text
                // builders never see the exception.
                return Plastic.API.GetSelectorUserInformation(wkInfo);
            }
            catch (Exception ex)
            {
                mLog.Error("Error loading selector user information: " + ex.Message);
                return SelectorInformation.Empty;
            }
        }

        static string GetRepositoryName(string repSpec)
        {
            if (string.IsNullOrEmpty(repSpec))
                return UNKNOWN;

            // An ordinal search finds the first @, so for proj@srv the name is proj.
            int i = repSpec.IndexOf(Separator, StringComparison.Ordinal);

            // Without a separator, the whole spec is the repository name.
            if (i == -1)
                return repSpec;

            return repSpec.Remove(i);
        }

        static string GetServer(string repSpec)
        {
            if (string.IsNullOrEmpty(repSpec))
                return UNKNOWN;

            int i = repSpec.IndexOf(Separator, StringComparison.Ordinal);

            // A spec with no server part falls back to the server in the client configuration.
            if (i == -1)
                return Plastic.ConfigAPI.GetClientConfServer();

            // Everything after the first separator is the server, so proj@srv gives srv.
            return repSpec.Substring(i + Separator.Length);
        }

        const string UNKNOWN = "unknown";

        static readonly ILog mLog = LogManager.GetLogger("WorkspaceStatusString");
    }
}
