/*
 * Produces the text shown in one history-list column for one entry. The column is identified by
 * comparing against localized column header strings, so callers must pass those same strings.
 * Comment, creator and creation date are answered for any entry. Changeset, branch and size are
 * then resolved by the entry's runtime type through the private overloads. Any unmatched column or
 * type yields an empty string. HistoryRevisionList uses this text for filtering and
 * HistoryViewComparer for sorting, so the returned text shapes both.
 */
using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.History
{
    public class HistoryInfoView
    {
        public static string GetColumnText(
            string wkClientPath, RepositorySpec repSpec, RepObjectInfo objectInfo, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                // A null comment becomes empty text rather than being passed to the formatter.
                if (objectInfo.Comment == null)
                    return string.Empty;

                return CommentFormatter.GetFormattedComment(objectInfo.Comment);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                // The owner is resolved to a user name through the repository's server.
                return Plastic.API.GetUserName(repSpec.Server, objectInfo.Owner);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                string outputDateFormat = Codice.Client.Common.ClientConfig.Get().
                    GetClientConfigData().FindOutputDateFormat;

                // Builds a composite format string from the configured pattern. Doubled braces
                // escape to literal braces, so a pattern "d" becomes "{0:d}", which is then
                // applied to the timestamp.
                string dateFormat = string.Format("{{0:{0}}}", outputDateFormat);

                return string.Format(dateFormat, objectInfo.LocalTimeStamp);
            }

            // Type dispatch comes after the shared columns, so Comment, CreatedBy and CreationDate
            // never reach the overloads.
            if (objectInfo is HistoryRevision)
                return GetColumnText(repSpec, (HistoryRevision)objectInfo, columnIdentifier);

            if (objectInfo is MoveRealizationInfo)
                return GetColumnText(repSpec, (MoveRealizationInfo)objectInfo, columnIdentifier);

            if (objectInfo is RemovedRealizationInfo)
                return GetColumnText(repSpec, (RemovedRealizationInfo)objectInfo, columnIdentifier);

            return string.Empty;
        }

        static string GetColumnText(
            RepositorySpec repSpec, HistoryRevision revision, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                // The changeset number as plain digits. HistoryViewComparer parses this text back
                // with Convert.ToInt64 when sorting by changeset.
                return revision.ChangeSet.ToString();
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return BranchInfoCache.GetProtectedBranchName(repSpec, revision.BranchId);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                // Size exists only for HistoryRevision. Moves and removals fall through to empty
                // text in their overloads.
                return BaseServices.GetFileSizeStr(revision.Size);
            }

            return string.Empty;
        }

        static string GetColumnText(
            RepositorySpec repSpec, MoveRealizationInfo moveRealizationInfo, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                // For a move, the changeset comes from the destination directory revision.
                return moveRealizationInfo.DstDirRev.ChangesetToString();
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                // The Branch cell for a move is "<branch> - <description>". The branch comes from
                // the destination directory revision and the description is built from the source
                // and destination paths.
                string strPath = PlasticLocalization.GetString(PlasticLocalization.Name.MovedHistoryDescription,
                    moveRealizationInfo.SrcCmPath,
                    moveRealizationInfo.DstCmPath);

                string branch = BranchInfoCache.GetProtectedBranchName(
                    repSpec, moveRealizationInfo.DstDirRev.BranchId);

                return string.Format("{0} - {1}", branch, strPath);
            }

            return string.Empty;
        }

        static string GetColumnText(
            RepositorySpec repSpec, RemovedRealizationInfo removedRealizationInfo, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                // For a removal, both changeset and branch come from the directory revision that
                // recorded it.
                return removedRealizationInfo.DirRev.ChangesetToString();
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                string strPath = PlasticLocalization.GetString(PlasticLocalization.Name.RemovedHistoryDescription,
                    removedRealizationInfo.CmPath);

                string branch = BranchInfoCache.GetProtectedBranchName(
                    repSpec, removedRealizationInfo.DirRev.BranchId);

                return string.Format("{0} - {1}", branch, strPath);
            }

            return string.Empty;
        }
    }
}
