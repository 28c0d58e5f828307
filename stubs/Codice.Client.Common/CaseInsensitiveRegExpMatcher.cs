// Stand-in for CaseInsensitiveRegExpMatcher of the client core (Codice.Client.Common): matches names against a search
// pattern ignoring case; '*' and '?' are wildcards over the whole name, any other pattern matches a part of it.
using System.Text.RegularExpressions;

namespace Codice.Client.Common
{
    public class CaseInsensitiveRegExpMatcher
    {
        public CaseInsensitiveRegExpMatcher(string pattern)
        {
            Pattern = pattern;

            string regex = Regex.Escape(pattern);

            if (pattern.IndexOfAny(new char[] { '*', '?' }) >= 0)
                regex = "^" + regex.Replace(@"\*", ".*").Replace(@"\?", ".") + "$";

            mRegex = new Regex(regex, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        public bool Matches(string text)
        {
            return mRegex.IsMatch(text);
        }

        public readonly string Pattern;

        readonly Regex mRegex;
    }
}
