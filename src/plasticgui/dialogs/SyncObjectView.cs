/*
 * Turns sync view objects into the text shown in their columns, with each column identified by its
 * localized title. Sources, targets and status nodes fill only the object name column and return
 * empty text for any other. Pending and excluded branches fill the name, comment, creation date,
 * creator and GUID columns. The branch comparers and the category filters read the same text, so
 * sorting and filtering follow what is displayed.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Replication;
using PlasticGui.WorkspaceWindow.Sync.Details;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public static class SyncObjectView
    {
        public static string GetColumnText(
            SyncReplicationSource source,
            string columnName)
        {
            // Because the comparison is with the localized title, the column identifier must be
            // the title text in the current language.
            if (columnName != PlasticLocalization.GetString(PlasticLocalization.Name.ObjectNameColumn))
                return string.Empty;

            return source.Repository.ToDisplayString();
        }

        public static string GetColumnText(
            SyncReplicationTarget target,
            string columnName)
        {
            if (columnName != PlasticLocalization.GetString(PlasticLocalization.Name.ObjectNameColumn))
                return string.Empty;

            return target.Repository.ToDisplayString();
        }

        public static string GetColumnText(
            Status status,
            string columnName)
        {
            if (columnName != PlasticLocalization.GetString(PlasticLocalization.Name.ObjectNameColumn))
                return string.Empty;

            // PendingToLoad and any other type not listed get empty text.
            switch (status.Type)
            {
                case StatusType.Loading:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.SyncStatusLoading);
                case StatusType.UpToDate:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.SyncStatusUpToDate);
                case StatusType.Error:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.SyncStatusError,
                        ExceptionsHandler.GetCorrectExceptionMessage(status.Error));
            }

            return string.Empty;
        }

        public static string GetColumnText(PendingBranch pendingBranch,
            string columnIdentifier, string server)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ObjectNameColumn))
                return pendingBranch.Branch.Name;

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                // A null comment shows as empty text instead of going through the formatter.
                if (pendingBranch.Branch.Comment == null)
                    return string.Empty;

                return CommentFormatter.GetFormattedComment(pendingBranch.Branch.Comment);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                var clientConfig = ClientConfig.Get().GetClientConfigData();
                // Builds a composite format from the configured date format, with doubled braces
                // becoming literal ones. A format of yyyy-MM-dd yields "{0:yyyy-MM-dd}", which
                // then formats the branch's local timestamp.
                return string.Format(
                    string.Format("{{0:{0}}}", clientConfig.FindOutputDateFormat),
                    pendingBranch.Branch.LocalTimeStamp);
            }

            // Resolves the owner into a user name through the API for the given server.
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
                return Plastic.API.GetUserName(server, pendingBranch.Branch.Owner);

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.GuidColumn))
                return pendingBranch.Branch.GUID.ToString();

            // Unknown columns give empty text.
            return string.Empty;
        }

        public static string GetColumnText(ExcludedBranch excludedBranch,
            string columnIdentifier, string server)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ObjectNameColumn))
                return excludedBranch.Name;

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                if (excludedBranch.Comment == null)
                    return string.Empty;

                return CommentFormatter.GetFormattedComment(excludedBranch.Comment);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                // Uses the same composite format as for pending branches, applied here to the
                // branch's UtcDate value.
                var clientConfig = ClientConfig.Get().GetClientConfigData();
                return string.Format(
                    string.Format("{{0:{0}}}", clientConfig.FindOutputDateFormat),
                    excludedBranch.UtcDate);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                // A missing owner gives empty text without asking the server.
                if (excludedBranch.Owner == null)
                    return string.Empty;

                return Plastic.API.GetUserName(server, excludedBranch.Owner);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.GuidColumn))
                return excludedBranch.GUID.ToString();

            return string.Empty;
        }
    }
}
