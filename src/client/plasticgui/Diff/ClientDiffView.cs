/*
 * Produces the display text for each column of a diff list row from a Difference and its
 * repository spec. The value is chosen by comparing the column identifier with localized column
 * titles. Unknown columns and rows without revision data get an empty string. Moved entries show a
 * localized source-to-destination path, and dates use the client's configured output format.
 */
using System;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class ClientDiffView
    {
        public static string GetColumnText(
            RepositorySpec repSpec,
            Difference diff,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn))
            {
                return GetPathString(diff);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                // Without revision info there is no owner or timestamp, so the author cell stays
                // blank, and the date cell does too.
                if (diff.RevInfo == null)
                    return string.Empty;

                return Plastic.API.GetUserName(repSpec.Server, diff.RevInfo.Owner);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                if (diff.RevInfo == null)
                    return string.Empty;

                string format = ClientConfig.Get().GetClientConfigData().FindOutputDateFormat;
                // The inner Format escapes the braces to build a composite format item: a
                // configured format of "yyyy-MM-dd" yields "{0:yyyy-MM-dd}", which the outer
                // Format then applies to the local timestamp.
                return string.Format(
                    string.Format("{{0:{0}}}", format),
                    GetLocalRevisionDateTime(diff));
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
            {
                return repSpec.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns DateTime.MinValue when the difference carries no revision info, so such entries
        /// get the earliest possible date.
        /// </summary>
        public static DateTime GetLocalRevisionDateTime(Difference diff)
        {
            if (diff.RevInfo == null)
                return DateTime.MinValue;

            return diff.RevInfo.LocalTimeStamp;
        }

        static string GetPathString(Difference diff)
        {
            // Any Difference other than DiffMoved shows its single path as is.
            if (!(diff is DiffMoved))
                return diff.Path;

            DiffMoved diffMoved = (DiffMoved) diff;

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.FromTo,
                diffMoved.SrcPath, diffMoved.DstPath);
        }

    }
}
