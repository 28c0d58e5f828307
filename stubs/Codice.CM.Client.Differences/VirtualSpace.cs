// Stand-in for VirtualSpace of the product's text diff library (Codice.CM.Client.Differences): the text of a text box
// with its tabs expanded to TabSpaces columns; finds the occurrences of a text in it.
using System;
using System.Collections.Generic;

namespace Codice.CM.Client.Differences
{
    public class VirtualSpace
    {
        public int TabSpaces = 4;

        public TextFile Content;

        public List<SearchMatch> GetSearchMatches(string searchTerm, bool bMatchCase, TextFile content)
        {
            Content = content;
            List<SearchMatch> result = new List<SearchMatch>();
            StringComparison comparison = bMatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            for (int line = 0; line < content.NumElements; line++)
            {
                string text = content.GetString(line);
                for (int index = text.IndexOf(searchTerm, comparison); index >= 0 && searchTerm.Length > 0;
                    index = text.IndexOf(searchTerm, index + searchTerm.Length, comparison))
                {
                    SearchMatch match = new SearchMatch();
                    match.Line = line;
                    match.StartColumn = GetVirtualColumn(text, index);
                    match.EndColumn = GetVirtualColumn(text, index + searchTerm.Length);
                    result.Add(match);
                }
            }

            return result;
        }

        int GetVirtualColumn(string text, int index)
        {
            int result = 0;
            for (int i = 0; i < index; i++)
                result = text[i] == '\t' ? (result / TabSpaces + 1) * TabSpaces : result + 1;
            return result;
        }
    }
}
