// Stand-in for the product's text diff library (Codice.CM.Client.Differences): a text as the
// elements it is compared by (lines, or its non-blank characters for TextCharacter).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Codice.CM.Client.Differences
{
    /// <summary>
    /// Elements are per-line keys from GetKey. For TextCharacter they are the non-whitespace chars,
    /// and GetLines gives null whenever the counts differ. IgnoreWhitespace turns "  a \t b\r\n"
    /// into "a b\r\n", and IgnoreEolWhitespace also drops the "\r\n".
    /// </summary>
    public class DiffComparableContent : IDiffComparable
    {
        public DiffComparableContent(DiffContent content, ComparisonMethodTypes method)
        {
            mContent = content;
            mElements = new List<object>();

            if (method == ComparisonMethodTypes.TextCharacter)
            {
                foreach (char c in content.Text)
                    if (!char.IsWhiteSpace(c))
                        mElements.Add(c);
                return;
            }

            foreach (string line in content.Lines)
                mElements.Add(GetKey(line, method));
        }

        public int NumElements { get { return mElements.Count; } }

        public object GetElement(int index)
        {
            return mElements[index];
        }

        // The text of the lines from 'from' to 'to' (both included, from 0).
        public string GetTextRange(int from, int to)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            for (int i = System.Math.Max(from, 0); i <= to && i < mContent.Lines.Count; i++)
                result.Append(mContent.Lines[i]);
            return result.ToString();
        }

        internal List<string> GetLines(int start, int count)
        {
            if (mElements.Count != mContent.Lines.Count)
                return null;
            return mContent.Lines.GetRange(start, count);
        }

        public bool Equals(IDiffComparable other)
        {
            DiffComparableContent content = other as DiffComparableContent;
            return content != null && content.mContent.Text == mContent.Text;
        }

        internal static string GetKey(string line, ComparisonMethodTypes method)
        {
            switch (method)
            {
                case ComparisonMethodTypes.IgnoreEol:
                    return line.TrimEnd('\r', '\n');
                case ComparisonMethodTypes.IgnoreWhitespace:
                    return Regex.Replace(line.TrimEnd('\r', '\n'), @"\s+", " ").Trim() +
                        line.Substring(line.TrimEnd('\r', '\n').Length);
                case ComparisonMethodTypes.IgnoreEolWhitespace:
                    return Regex.Replace(line, @"\s+", " ").Trim();
                default:
                    return line;
            }
        }

        readonly DiffContent mContent;
        readonly List<object> mElements;
    }
}
