/*
 * Supplies the cell text for a list of method-history revisions. It picks the value by comparing
 * the column identifier with localized column names. Comment, creator and date are handled in the
 * public method, which needs the configured date format and a server lookup. Changeset, branch and
 * size are handled by the private overload, and any other column yields an empty string.
 */
using Codice.CM.Common;

using Codice.Client.BaseCommands;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    public class MethodHistoryInfoView
    {
        public static string GetColumnText(
            string wkClientPath,
            RepositorySpec repSpec,
            MethodHistoryRevision objectInfo,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                if (objectInfo.Comment == null)
                    return string.Empty;

                return CommentFormatter.GetFormattedComment(
                    objectInfo.Comment);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                // The owner text is wrapped in a SEID and resolved to a user name on the
                // repository's server.
                return Plastic.API.GetUserName(
                    repSpec.Server, new SEID(objectInfo.Owner, false));
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                // Builds a composite format around the configured pattern. With the pattern
                // yyyy-MM-dd the inner call yields {0:yyyy-MM-dd}, because doubled braces are
                // literal braces.
                string dateFormatOutput = ClientConfig.Get().GetClientConfigData().FindOutputDateFormat;

                return string.Format(
                    string.Format("{{0:{0}}}", dateFormatOutput),
                    objectInfo.Date);
            }

            return GetColumnText(repSpec, objectInfo, columnIdentifier);
        }

        static string GetColumnText(
            RepositorySpec repSpec,
            MethodHistoryRevision revision,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                return revision.Changeset.ToString();
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return revision.BranchName;
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                return BaseServices.GetFileSizeStr(revision.Revision.Size);
            }

            return string.Empty;
        }
    }
}
