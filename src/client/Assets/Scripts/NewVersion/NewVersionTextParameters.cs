/*
 * Fills a caller's parameter dictionary with the strings a new-version message needs: the version,
 * a localized versions-behind phrase, the release date, links and a formatted release-notes block.
 * Dictionary.Add throws if the caller's dictionary already holds any of these keys.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.Common.WebApi.Responses;

namespace PlasticGui.NewVersion
{
    public static class NewVersionTextParameters
    {
        public static void AddTextParameters(
            Dictionary<string, string> textParameters,
            NewVersionResponse newVersion)
        {
            textParameters.Add("version", newVersion.Version);
            textParameters.Add("versionsBehind", GetVersionsBehindString(newVersion.VersionsBehind));
            textParameters.Add("releaseDate", FormatDateTime(newVersion.ReleaseDate));
            textParameters.Add("releaseNotesLink", newVersion.ReleaseNotesLink);
            textParameters.Add("downloadLink", newVersion.DownloadLink);
            textParameters.Add("releaseNotes", GetReleaseNotes(
                newVersion.NewFeatures,
                newVersion.FixedBugs,
                newVersion.AlphaNewFeatures,
                newVersion.AlphaFixedBugs));
        }

        /// <summary>
        /// Only exactly 1 uses the singular text; every other count, including 0, uses the plural
        /// form with the number.
        /// </summary>
        static string GetVersionsBehindString(int versionsBehind)
        {
            if (versionsBehind == 1)
                return PlasticLocalization.GetString(PlasticLocalization.Name.OneVersionBehind);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.TwoOrMoreVersionsBehind,
                versionsBehind);
        }

        /// <summary>
        /// Sections always appear in this order: features, bugs, alpha features, alpha bugs.
        /// </summary>
        static string GetReleaseNotes(List<string> newFeatures, List<string> fixedBugs,
            List<string> alphaNewFeatures, List<string> alphaFixedBugs)
        {
            StringBuilder result = new StringBuilder();

            AppendReleaseNotesByType(result, NEW_FEATURE, newFeatures);
            AppendReleaseNotesByType(result, BUG, fixedBugs);
            AppendReleaseNotesByType(result, ALPHA_NEW_FEATURE, alphaNewFeatures);
            AppendReleaseNotesByType(result, ALPHA_BUG, alphaFixedBugs);

            return result.ToString();
        }

        /// <summary>
        /// Each note gets its own bold type heading, followed by the trimmed note and a blank line.
        /// Two new features therefore produce two "New" headings, and a null list adds nothing.
        /// </summary>
        static void AppendReleaseNotesByType(StringBuilder builder, string typeText, List<string> releaseNotes)
        {
            if (releaseNotes == null)
                return;

            foreach (string note in releaseNotes)
            {
                builder.AppendLine(string.Format("[bold]{0}[/bold]", typeText));
                builder.AppendLine(note.Trim());
                builder.AppendLine();
            }
        }

        /// <summary>
        /// Day without a leading zero, abbreviated month name and four-digit year, in the current
        /// culture.
        /// </summary>
        static string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString("d MMM yyyy");
        }

        const string NEW_FEATURE = "New";
        const string BUG = "Bug";
        const string ALPHA_NEW_FEATURE = "Alpha New";
        const string ALPHA_BUG = "Alpha Bug";
    }
}
