/*
 * Builds the text of the annotate metadata column, one output line per annotated line, showing
 * whichever of date, changeset, branch, author, age and changed-in-merge fields the options
 * enable, in that fixed order. A first pass over all lines finds the widest value of each padded
 * column. A second pass left-aligns each value to that width and joins the fields with two spaces,
 * so the columns line up. It also reports which line's metadata text is longest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Codice.Client.Commands;
using Codice.CM.Client.Gui;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public class AnnotateMetadataFormatter
    {
        /// <summary>
        /// Returns the column as newline-terminated lines and outputs the index and text of the
        /// longest line; an empty list gives an empty string, index 0 and empty text.
        /// </summary>
        public static string GetContent(
            List<Codice.Client.Commands.AnnotatedLine> annotatedLines,
            AnnotateMetadataOptions options,
            out int longestLineIndex,
            out string longestMetadataLineContent)
        {
            StringBuilder result = new StringBuilder();

            int maxAgeLenght;
            int maxChangesetLenght;
            int maxBranchLenght;
            int maxAuthorLenght;
            // The merge column is padded to the length of the localized "Yes" text rather than
            // measured per line.
            int maxShowRevInMergeLenght = PlasticLocalization.GetString(
                PlasticLocalization.Name.Yes).Length;

            CalculateMaxLengths(
                annotatedLines,
                options,
                DateTime.Now,
                out maxAgeLenght,
                out maxChangesetLenght,
                out maxBranchLenght,
                out maxAuthorLenght);

            longestLineIndex = 0;
            longestMetadataLineContent = string.Empty;

            for (int i = 0; i < annotatedLines.Count; i++)
            {
                Codice.Client.Commands.AnnotatedLine annotatedLine = annotatedLines[i];

                List<string> visibleFields = new List<string>();

                // The date is added unpadded, formatted with the "dd MMM yyyy" pattern.
                if (IsFlagEnabled(options.Fields, AnnotateFields.Date))
                    visibleFields.Add(GetFormattedDate(annotatedLine.AnnotateInfo.Rev.LocalTimeStamp));

                if (IsFlagEnabled(options.Fields, AnnotateFields.Changeset))
                    visibleFields.Add(GetFormattedField(
                        GetChangesetString(annotatedLine), maxChangesetLenght));

                if (IsFlagEnabled(options.Fields, AnnotateFields.Branch))
                    visibleFields.Add(GetFormattedField(
                        GetBranchString(annotatedLine, options.BranchNameMode), maxBranchLenght));

                if (IsFlagEnabled(options.Fields, AnnotateFields.Author))
                    visibleFields.Add(GetFormattedField(
                        GetAuthorString(annotatedLine), maxAuthorLenght));

                if (IsFlagEnabled(options.Fields, AnnotateFields.Age))
                    visibleFields.Add(GetFormattedField(
                        GetLineAgeString(DateTime.Now, annotatedLine), maxAgeLenght));

                if (IsFlagEnabled(options.Fields, AnnotateFields.ChangedInMerge))
                    visibleFields.Add(GetFormattedField(
                        GetShowRevInMergeString(annotatedLine), maxShowRevInMergeLenght));

                // Fields are separated by two spaces and one space is prefixed, e.g. padded "cs:7
                // " and "main" give " cs:7   main".
                string lineMetadata = string.Join("  ", visibleFields.ToArray());

                // add left padding
                lineMetadata = " " + lineMetadata;

                // The strict comparison keeps the first of several equally long lines.
                if (lineMetadata.Length > longestMetadataLineContent.Length)
                {
                    longestLineIndex = i;
                    longestMetadataLineContent = lineMetadata;
                }

                result.AppendLine(lineMetadata);
            }

            return result.ToString();
        }

        /// <summary>
        /// First pass: for each enabled padded column, the longest value over all lines; disabled
        /// columns stay 0. Date and merge widths are not computed here.
        /// </summary>
        static void CalculateMaxLengths(
            List<AnnotatedLine> annotatedLines,
            AnnotateMetadataOptions options,
            DateTime now,
            out int maxAgeLenght,
            out int maxChangesetLenght,
            out int maxBranchLenght,
            out int maxAuthorLenght)
        {
            maxAgeLenght = 0;
            maxChangesetLenght = 0;
            maxBranchLenght = 0;
            maxAuthorLenght = 0;

            foreach (Codice.Client.Commands.AnnotatedLine line in annotatedLines)
            {
                if (IsFlagEnabled(options.Fields, AnnotateFields.Age))
                {
                    int lenght = GetLineAgeString(now, line).Length;
                    if (lenght > maxAgeLenght) maxAgeLenght = lenght;
                }

                if (IsFlagEnabled(options.Fields, AnnotateFields.Changeset))
                {
                    int lenght = GetChangesetString(line).Length;
                    if (lenght > maxChangesetLenght) maxChangesetLenght = lenght;
                }

                if (IsFlagEnabled(options.Fields, AnnotateFields.Branch))
                {
                    int lenght = GetBranchString(line, options.BranchNameMode).Length;
                    if (lenght > maxBranchLenght) maxBranchLenght = lenght;
                }

                if (IsFlagEnabled(options.Fields, AnnotateFields.Author))
                {
                    int lenght = GetAuthorString(line).Length;
                    if (lenght > maxAuthorLenght) maxAuthorLenght = lenght;
                }
            }
        }

        /// <summary>
        /// Whole days only: TimeSpan.Days truncates, so a revision 36 hours old shows 1 day.
        /// </summary>
        static string GetLineAgeString(DateTime now, AnnotatedLine line)
        {
            int days = (now -
                line.AnnotateInfo.Rev.LocalTimeStamp).Days;

            return string.Format("{0} {1}",
                days, PlasticLocalization.GetString(
                    PlasticLocalization.Name.AnnotateDays));
        }

        static string GetChangesetString(AnnotatedLine line)
        {
            return AnnotatedLineData.GetChangesetString(line);
        }

        /// <summary>
        /// Normal mode shortens the branch name through GetBranchName; any other mode shows the
        /// full name minus its "br:" prefix.
        /// </summary>
        static string GetBranchString(AnnotatedLine line, AnnotateBranchNameMode mode)
        {
            if (mode == AnnotateBranchNameMode.Normal)
                return AnnotateBranchName.GetBranchName(line);

            return AnnotateBranchName.RemovePrefix(line.Branch);
        }

        static string GetAuthorString(AnnotatedLine line)
        {
            return line.Author;
        }

        static string GetShowRevInMergeString(AnnotatedLine line)
        {
            return AnnotatedLineData.GetLineChangedInMergeString(line);
        }

        static string GetFormattedField(string val, int stringLength)
        {
            // Builds a format string with negative alignment, e.g. width 6 gives "{0,-6}", which
            // left-aligns "cs:7" and adds two trailing spaces; width 0 leaves the value unpadded.
            string formattedField = string.Format("{{0,-{0}}}", stringLength);
            return string.Format(formattedField, val);
        }

        static string GetFormattedDate(DateTime dateTime)
        {
            return dateTime.ToString("dd MMM yyyy");
        }

        static bool IsFlagEnabled(AnnotateFields fields, AnnotateFields field)
        {
            // True only when every bit of field is also set in fields.
            return (fields & field) == field;
        }
    }
}
