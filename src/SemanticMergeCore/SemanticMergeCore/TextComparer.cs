using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace Codice.CM.SemanticMerge
{
    public static class TextComparer
    {
        /// <summary>
        /// TabSpaces is the width a tab expands to when ignoring indent. IncludeFormatChange false
        /// forces indent, empty-line and format differences to be ignored.
        /// </summary>
        public class Settings
        {
            public int TabSpaces;
            public bool IncludeFormatChange;

            public Settings(int tabSpaces, bool bIncludeFormatChange)
            {
                TabSpaces = tabSpaces;
                IncludeFormatChange = bIncludeFormatChange;
            }
        }

        public enum IndentSide
        {
            None,
            Left,
            Right
        }

        public class Indentation
        {
            public IndentSide IndentSide { get; set; }
            public int IndentLength { get; set; }

            internal Indentation(IndentSide side, int indentLength)
            {
                IndentSide = side;
                IndentLength = indentLength;
            }

            public static Indentation Empty = new Indentation(IndentSide.None, 0);
        }

        public static bool Compare(
            string string1,
            string string2,
            CompareOptions options,
            Settings settings,
            IFormatter formatter)
        {
            // Exact equality, including both null, returns before any option handling.
            if (string1 == string2)
                return true;

            if (!settings.IncludeFormatChange)
            {
                options = options
                    | CompareOptions.IgnoreIndent
                    | CompareOptions.IgnoreEmptyLines
                    | CompareOptions.IgnoreFormat;
            }

            // Precedence: IgnoreFormat wins over IgnoreIndent, which wins over the plain
            // comparison.
            if (HasFlagEnabled(options, CompareOptions.IgnoreFormat))
                return CompareIgnoreFormat(string1, string2, options, formatter);

            if (HasFlagEnabled(options, CompareOptions.IgnoreIndent))
                return CompareIgnoreIndent(string1, string2, options, settings.TabSpaces);

            return StandardCompare(string1, string2, options);
        }

        internal static bool IsEmptyLine(string line)
        {
            return line.Trim() == string.Empty;
        }

        internal static bool StandardCompare(
            string string1,
            string string2,
            CompareOptions options)
        {
            // Without IgnoreEmptyLines the strings must be identical. With it, only leading and
            // trailing blank lines are dropped, and the remaining lines must match exactly.
            if (!HasFlagEnabled(options, CompareOptions.IgnoreEmptyLines))
                return string1 == string2;

            IList<string> leftLines = GetLines(string1, options);
            IList<string> rightLines = GetLines(string2, options);

            if (leftLines.Count != rightLines.Count)
                return false;

            for (int i = 0; i < leftLines.Count; i++)
            {
                if (leftLines[i] != rightLines[i])
                    return false;
            }

            return true;
        }

        static bool CompareIgnoreFormat(
            string leftString,
            string rightString,
            CompareOptions options,
            IFormatter formatter)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.TextComparer_CompareIgnoreFormat);
            // Without a formatter, a character diff or trimmed line comparison stands in for real
            // formatting.
            bool result = formatter == null ?
                CompareIgnoringEolAndWhiteSpaces(leftString, rightString, options) :
                CompareFormattingStrings(leftString, rightString, options, formatter);
            SemanticTimer.Get().StopTimer(SemanticTimer.Type.TextComparer_CompareIgnoreFormat);
            return result;
        }

        static bool CompareIgnoringEolAndWhiteSpaces(
            string leftString,
            string rightString,
            CompareOptions options)
        {
            // Without IgnoreEmptyLines a character diff decides, and a null diff result counts as
            // equal.
            if (!HasFlagEnabled(options, CompareOptions.IgnoreEmptyLines))
            {
                ComparisonMethodTypes method = ComparisonMethodTypes.TextCharacter;
                DiffCollection diffs = TextDiffInfoCalculator.CalculateDifferences(
                    new DiffComparableContent(DiffContent.Build(leftString), method),
                    new DiffComparableContent(DiffContent.Build(rightString), method),
                    method);
                return diffs == null || diffs.Count == 0;
            }
            else return CompareLines(leftString, rightString, options);
        }

        static bool CompareFormattingStrings(
            string leftString,
            string rightString,
            CompareOptions options,
            IFormatter formatter)
        {
            string formattedLeftString = formatter.Format(leftString);
            string formattedRightString = formatter.Format(rightString);

            // Identical formatted output skips the line-by-line pass.
            if (formattedLeftString == formattedRightString)
                return true;

            return CompareLines(formattedLeftString, formattedRightString, options);
        }

        static bool CompareLines(
            string leftString,
            string rightString,
            CompareOptions options)
        {
            IList<string> leftLines = GetLines(leftString, options);
            IList<string> rightLines = GetLines(rightString, options);

            if (leftLines.Count != rightLines.Count)
                return false;

            for (int i = 0; i < leftLines.Count; i++)
            {
                // Lines are compared trimmed, so indentation and trailing spaces are ignored. The
                // line count must still match.
                if (leftLines[i].Trim() != rightLines[i].Trim())
                    return false;
            }

            return true;
        }

        static bool CompareIgnoreIndent(
            string leftString,
            string rightString,
            CompareOptions options,
            int tabSpaces)
        {
            // Two nulls are equal. Null against text is not.
            if (leftString == null)
                return rightString == null;

            if (rightString == null)
                return false;

            List<string> leftLines = GetLines(leftString, options);
            List<string> rightLines = GetLines(rightString, options);

            if (leftLines.Count != rightLines.Count)
                return false;

            // The offset is measured once, from the first non-blank line of each side, and applied
            // to every line.
            Indentation indentation = GetIndent(leftLines, rightLines, tabSpaces);

            for (int i = 0; i < leftLines.Count; i++)
            {
                string leftLine = ReplaceTabs(leftLines[i], tabSpaces);
                string rightLine = ReplaceTabs(rightLines[i], tabSpaces);

                switch (indentation.IndentSide)
                {
                    // Only the more indented side is shifted. Left at 8 spaces and right at 4
                    // gives Left, 4, so each left line loses 4 leading characters.
                    case IndentSide.Left: leftLine = UnindentLine(indentation.IndentLength, leftLine); break;
                    case IndentSide.Right: rightLine = UnindentLine(indentation.IndentLength, rightLine); break;
                }

                if (leftLine != rightLine)
                    return false;
            }

            return true;
        }

        public static Indentation GetIndent(
            List<string> leftLines,
            List<string> rightLines,
            int tabSpaces)
        {
            if (leftLines.Count == 0
                || rightLines.Count == 0)
                return Indentation.Empty;

            string referenceLeftLine = GetReferenceLine(leftLines);
            string referenceRightLine = GetReferenceLine(rightLines);

            string leftIndent = ReplaceTabs(GetLeadingWhitespaces(referenceLeftLine), tabSpaces);
            string rightIndent = ReplaceTabs(GetLeadingWhitespaces(referenceRightLine), tabSpaces);

            // Both indents are tab-expanded before measuring. Equal indents give Right with length
            // 0, which leaves lines unchanged.
            int indentLength = Math.Abs(leftIndent.Length - rightIndent.Length);

            IndentSide indentSide = leftIndent.Length > rightIndent.Length ?
                IndentSide.Left : IndentSide.Right;

            return new Indentation(indentSide, indentLength);
        }

        public static List<string> GetLines(string text, CompareOptions options)
        {
            List<string> lineList = new List<string>();

            if (text == null)
                return lineList;

            using (StringReader sr = new StringReader(text))
            {
                string line;

                // ReadLine splits on \n, \r or \r\n, so the line-ending style does not change the
                // lines.
                while ((line = sr.ReadLine()) != null)
                {
                    lineList.Add(line);
                }
            }

            if (HasFlagEnabled(options, CompareOptions.IgnoreEmptyLines))
            {
                return RemoveEmptyLines(lineList);
            }

            return lineList;
        }

        static string GetReferenceLine(List<string> lineList)
        {
            foreach (string line in lineList)
            {
                if (!IsEmptyLine(line))
                    return line;
            }

            // An empty or all-blank list gives an empty string, which means zero indent.
            return string.Empty;
        }

        static string GetLeadingWhitespaces(string line)
        {
            // Leading whitespace only. With no match the result is an empty string.
            return Regex.Match(line, @"^([\s\t]+)").Groups[1].Value;
        }

        static string ReplaceTabs(string s, int tabSpaces)
        {
            return s.Replace("\t", new string(' ', tabSpaces));
        }

        static bool HasFlagEnabled(CompareOptions options, CompareOptions option)
        {
            return (options & option) == option;
        }

        /// <summary>
        /// A line is left unchanged when it is shorter than the shift or has less leading
        /// whitespace, so content is never cut.
        /// </summary>
        static string UnindentLine(int indentLength, string line)
        {
            if (line.Length < indentLength)
                return line;

            int indentH = line.Length - line.TrimStart().Length;

            if (indentH < indentLength)
                return line;

            return line.Substring(indentLength);
        }

        /// <summary>
        /// Trims blank lines at the start and end only. ["", "a", "", "b", " "] gives ["a", "",
        /// "b"]. Empty or all-blank input gives an empty list, and null gives null.
        /// </summary>
        public static List<string> RemoveEmptyLines(List<string> lines)
        {
            if (lines == null)
                return null;

            int startIndex = 0;
            int endIndex = lines.Count - 1;

            while (startIndex < endIndex && string.IsNullOrWhiteSpace(lines[startIndex]))
                startIndex++;

            while (endIndex >= startIndex && string.IsNullOrWhiteSpace(lines[endIndex]))
                endIndex--;

            return lines.GetRange(startIndex, endIndex - startIndex + 1);
        }
    }
}
