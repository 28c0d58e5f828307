/*
 * Keeps the line terminator text of each line of a file, indexed by line number, so edits can keep
 * each line's original ending. Build cuts each terminator out of the raw text using the line
 * ranges. DeleteLines, InsertLines and AddEndOfLines then keep the list in step as lines are
 * removed or added.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui
{
    public class LineTerminators
    {
        LineTerminators(List<string> lineTerminators)
        {
            mLineTerminators = lineTerminators;
        }

        public static LineTerminators Build(string rawTextFile, List<LineRange> lineRanges)
        {
            // Each entry is the text between the line's EndOffset and
            // EndOffsetIncludingLineTerminator, so a line without a terminator gets an empty
            // string.
            List<string> lineTerminators = new List<string>(lineRanges.Count);

            foreach (LineRange lineRange in lineRanges)
            {
                lineTerminators.Add(rawTextFile.Substring(lineRange.EndOffset,
                    lineRange.EndOffsetIncludingLineTerminator - lineRange.EndOffset));
            }

            return new LineTerminators(lineTerminators);
        }

        public string Get(int line)
        {
            // Lines past the known count get the file's default terminator.
            if (line < mLineTerminators.Count)
                return mLineTerminators[line];

            return GetFileTerminator();
        }

        public void DeleteLines(int startLine, int linesCount)
        {
            // Removes from the last index down to startLine; for example, startLine 2 and count 3
            // removes entries 4, 3 and 2.
            for (int i = startLine + linesCount - 1; i >= startLine; i--)
            {
                mLineTerminators.RemoveAt(i);
            }
        }

        public void InsertLines(int startLine, int linesCount)
        {
            // Each new line gets the default terminator of the file rather than a copied one.
            for (int i = startLine; i < startLine + linesCount; i++)
            {
                mLineTerminators.Insert(i, GetFileTerminator());
            }
        }

        public void AddEndOfLines(int initialLine, List<string> endOfLines)
        {
            mLineTerminators.InsertRange(initialLine, endOfLines);
        }

        /// <summary>
        /// Takes the first line's terminator as the file's style when it is a real terminator;
        /// otherwise, or with no lines, it uses Environment.NewLine.
        /// </summary>
        private string GetFileTerminator()
        {
            if (mLineTerminators.Count == 0)
                return Environment.NewLine;

            if (LineRangeFinder.IsLineTerminator(mLineTerminators[0]))
                return mLineTerminators[0];

            return Environment.NewLine;
        }

        List<string> mLineTerminators;
    }
}
