// Stand-in for the product's text diff library (Codice.CM.Client.Differences): element sequence
// diff, handing on to DiffPlex.
using System.Collections.Generic;
using System.Text;

using DiffPlex;
using DiffPlex.Model;

namespace Codice.CM.Client.Differences
{
    internal static class SequenceDiff
    {
        // Each element is replaced by the index of its first equal element, so that any
        // element type is diffed by DiffPlex as a sequence of lines.
        internal static IList<DiffBlock> Calculate(IList<object> left, IList<object> right)
        {
            List<object> distinct = new List<object>();
            string leftText = ToKeys(left, distinct);
            string rightText = ToKeys(right, distinct);

            return Differ.Instance.CreateLineDiffs(leftText, rightText, false).DiffBlocks;
        }

        static string ToKeys(IList<object> elements, List<object> distinct)
        {
            StringBuilder builder = new StringBuilder();
            foreach (object element in elements)
            {
                int key = distinct.FindIndex(e => Equals(e, element));
                if (key < 0)
                {
                    key = distinct.Count;
                    distinct.Add(element);
                }
                builder.Append(key).Append('\n');
            }
            return builder.ToString();
        }
    }
}
