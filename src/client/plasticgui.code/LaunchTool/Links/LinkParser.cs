/*
 * Extracts the first link tag of the form [[action|text]] from a markup string. It returns the
 * text with the tag markers removed, where the link text starts in that text, how long it is, and
 * the action name. A string without "[[" comes back unchanged with an empty action. A tag that has
 * been opened must be followed by "|" and then "]]", because the length helpers rely on IndexOf
 * finding both.
 */
namespace PlasticGui
{
    public class LinkText
    {
        public string PlainText;
        public int LinkPosition;
        public int LinkLength;
        public string LinkAction;
    }

    public static class LinkParser
    {
        /// <summary>
        /// Example: for "Open [[view|here]] now" the tag starts at 5, the action "view" spans 7 to
        /// 10 (length 4), the link starts at 12 with length 4, and the tag end is 16. The result
        /// text is "Open here now", with LinkPosition 5, LinkLength 4 and LinkAction "view". Only
        /// the first tag is handled.
        /// </summary>
        public static LinkText ParseString(string markup)
        {
            LinkText result = new LinkText();

            int tagPosition = GetTagPosition(markup);
            // if there is no tag return the string
            if (tagPosition == -1)
            {
                result.PlainText = markup;
                result.LinkAction = string.Empty;
                return result;
            }

            int actionPosition = GetActionPosition(tagPosition);
            int actionLength = GetActionLength(markup, actionPosition);

            int linkPosition = GetLinkPosition(tagPosition, actionLength);
            int linkLength = GetLinkLength(markup, linkPosition);

            int tagEnd = GetTagEnd(tagPosition, actionLength, linkLength);
            result.PlainText = RemoveTag(markup, tagPosition, actionLength, tagEnd);

            result.LinkPosition = tagPosition;
            result.LinkLength = linkLength;

            result.LinkAction = GetAction(markup, actionPosition, actionLength);

            return result;
        }

        /// <summary>
        /// The end marker is removed first, because removing the start marker and action first
        /// would shift tagEnd and cut the wrong characters.
        /// </summary>
        static string RemoveTag(string markup, int tagPosition, int actionLength, int tagEnd)
        {
            markup = markup.Remove(tagEnd, LINK_END.Length);
            markup = markup.Remove(tagPosition, LINK_START.Length + actionLength + LINK_SEPARATOR.Length);
            return markup;
        }

        static string GetAction(string markup, int actionPosition, int actionLength)
        {
            return markup.Substring(actionPosition, actionLength);
        }

        static int GetActionLength(string markup, int actionPosition)
        {
            return markup.IndexOf(LINK_SEPARATOR, actionPosition) - actionPosition;
        }

        static int GetLinkLength(string markup, int linkPosition)
        {
            return markup.IndexOf(LINK_END, linkPosition) - linkPosition;
        }

        static int GetTagPosition(string markup)
        {
            return markup.IndexOf(LINK_START);
        }

        static int GetActionPosition(int tagPosition)
        {
            return tagPosition + LINK_START.Length;
        }

        static int GetLinkPosition(int tagPosition, int actionLength)
        {
            return tagPosition + LINK_START.Length + actionLength + LINK_SEPARATOR.Length;
        }

        static int GetTagEnd(int tagPosition, int actionLength, int linkLength)
        {
            return tagPosition + LINK_START.Length + actionLength + LINK_SEPARATOR.Length + linkLength;
        }

        const string LINK_SEPARATOR = "|";
        const string LINK_START = "[[";
        const string LINK_END = "]]";
    }
}
