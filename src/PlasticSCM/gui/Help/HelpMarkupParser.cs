/*
 * Turns help markup into plain text plus position spans. Tags take the form [name]text[/name] or
 * [name:attribute]text[/name], where name must be a FormatType, LinkType or Platform enum name,
 * matched ignoring case. Any other bracketed text stays as ordinary text. GetHelpDataFromMarkup
 * first rewrites release-notes forms into this syntax, then loops with GetNextTag. For each tag it
 * copies the text before it, records a span at the current clean-text length and copies the inner
 * text. Tags are not nested: a tag's inner text is copied verbatim.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.Help
{
    public static class HelpMarkupParser
    {
        public enum Platform
        {
            Windows,
            Linux,
            MacOs
        }

        /// <summary>
        /// Windows is checked first, then macOS; anything else is reported as Linux.
        /// </summary>
        public static Platform CurrentPlatform
        {
            get
            {
                if (PlatformIdentifier.IsWindows())
                    return Platform.Windows;

                return PlatformIdentifier.IsMac() ? Platform.MacOs : Platform.Linux;
            }
        }

        /// <summary>
        /// Positions in the result index into CleanText, not into markup. Example: "Press
        /// [bold]OK[/bold] now" gives CleanText "Press OK now" and one Bold block at Position 6,
        /// Length 2. If a closing tag is missing, scanning stops and everything from currentPos on
        /// is copied as plain text, brackets included. Any exception is logged and null is returned
        /// instead of HelpData.
        /// </summary>
        public static HelpData GetHelpDataFromMarkup(
            string markup,
            Platform platform)
        {
            List<HelpLink> links = new List<HelpLink>();
            List<HelpFormat> helpFormats = new List<HelpFormat>();
            StringBuilder cleanText = new StringBuilder();

            try
            {
                markup = ConvertReleaseNotesTagsToGuiHelpTags(markup);

                int currentPos = 0;

                while (currentPos < markup.Length)
                {
                    Tag tag = GetNextTag(markup, currentPos);

                    if (tag == null)
                    {
                        cleanText.Append(markup.Substring(currentPos));
                        break;
                    }

                    if (currentPos != tag.StartIndex)
                    {
                        cleanText.Append(
                            markup.Substring(currentPos, tag.StartIndex - currentPos));
                    }

                    if (IsHelpFormat(tag))
                        helpFormats.AddRange(BuildHelpFormats(tag, markup, cleanText.Length));

                    if (IsHelpLink(tag))
                        links.Add(BuildHelpLink(tag, cleanText.Length));

                    // Non-platform tags always keep their text. Platform tags keep it only when
                    // they name the requested platform, so [windows]…[/windows] text vanishes on
                    // Linux.
                    if (!IsPlatformTag(tag) || ShouldWritePlatformTag(tag, platform))
                    {
                        cleanText.Append(
                            markup.Substring(tag.TextStartIndex, tag.TextLength));
                    }

                    // Resumes just after the closing tag's ']'.
                    currentPos = tag.EndIndex + 1;
                }
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Unable to parse help markup. Error '{0}': Markup: " +
                        "'{1}'", ex.Message, markup);

                mLog.DebugFormat("Stack trace:{0}{1}",
                    Environment.NewLine, ex.StackTrace);

                return null;
            }

            return new HelpData
            {
                Links = links,
                FormattedBlocks = helpFormats,
                CleanText = cleanText.ToString()
            };
        }

        /// <summary>
        /// Rewrites two release-notes forms. "[image]pic[/image]" becomes "[link:pic]image[/link]".
        /// A link-type tag without an attribute, such as "[help]target Read more[/help]", has its
        /// first ']' turned into ':' and its first inner space into ']', giving "[help:target]Read
        /// more[/help]". With no space, "[link]target[/link]" becomes "[link:target]target[/link]".
        /// Tags are found in the unmodified markup while edits go to sb, so offset adds each
        /// insertion's length to keep later indexes right.
        /// </summary>
        static string ConvertReleaseNotesTagsToGuiHelpTags(string markup)
        {
            // non optimized way to convert [image] [/image] to [link: ] [/link]
            markup = markup.Replace("[image]", "[link:");
            markup = markup.Replace("[/image]", "]image[/link]");

            int currentPos = 0;

            StringBuilder sb = new StringBuilder(markup);
            int offset = 0;

            while (currentPos < markup.Length)
            {
                Tag tag = GetNextTag(markup, currentPos);

                if (tag == null)
                {
                    break;
                }

                if (IsReleaseNotesLink(tag))
                {
                    int anchorEndIdx = markup.IndexOf(
                        ' ', tag.TextStartIndex, tag.TextLength);

                    // convert to link:
                    sb[tag.TextStartIndex - 1 + offset] = TAG_SEPARATOR;

                    if (anchorEndIdx != -1)
                    {
                        sb[anchorEndIdx + offset] = ']';
                    }
                    else
                    {
                        string anchor = markup.Substring(tag.TextStartIndex, tag.TextLength);
                        string insertion = string.Format("]{0}", anchor);
                        sb.Insert(tag.TextStartIndex + tag.TextLength + offset,
                            insertion);
                        offset += insertion.Length;
                    }
                }

                currentPos = tag.EndIndex + 1;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Skips '[' positions whose content up to the next ']' is not a valid tag, and searches
        /// again from the next '['. The closing "[/name]" is searched with the name exactly as
        /// written, so it must match the opening tag's case. Example: in "a [x] [bold]b[/bold]",
        /// "[x]" is skipped. The tag found has StartIndex 6, TextStartIndex 12, TextLength 1 and
        /// EndIndex 19.
        /// </summary>
        static Tag GetNextTag(string markup, int currentPos)
        {
            string potentialTagContent = string.Empty;
            int startIndex = currentPos - 1;
            int firstEndOfTagMarkIndex = -1;
            bool isValidMarkup = false;

            while (!isValidMarkup)
            {
                startIndex = markup.IndexOf(
                    START_OF_TAG_MARK, startIndex + 1);

                if (startIndex == -1)
                    return null;

                firstEndOfTagMarkIndex = markup.IndexOf(
                    END_OF_TAG_MARK, startIndex);

                if (firstEndOfTagMarkIndex == -1)
                    return null;

                int contentLength = firstEndOfTagMarkIndex - 1 - startIndex;
                potentialTagContent = markup.Substring(
                    startIndex + 1, contentLength);

                isValidMarkup = IsValidTagContent(potentialTagContent);
            }

            Tag.NameData tagName = GetTagName(markup, potentialTagContent);

            int endTagIndex = markup.IndexOf(
                string.Format("[/{0}]", tagName.Value),
                firstEndOfTagMarkIndex);

            if (endTagIndex == -1)
                return null;

            int textStartIndex = firstEndOfTagMarkIndex + 1;

            return new Tag
            {
                StartIndex = startIndex,
                EndIndex = markup.IndexOf(END_OF_TAG_MARK, endTagIndex),
                TextStartIndex = textStartIndex,
                TextLength = endTagIndex - textStartIndex,
                Name = tagName
            };
        }

        /// <summary>
        /// Only the part before the first ':' is checked, so [link:anything] is valid whatever its
        /// attribute. Enum names are matched ignoring case.
        /// </summary>
        static bool IsValidTagContent(string content)
        {
            int tagNameSeparator = content.IndexOf(TAG_SEPARATOR);

            if (tagNameSeparator != -1)
                content = content.Substring(0, tagNameSeparator);

            HelpFormat.FormatType ignore;

            if (Enum.TryParse(content, true, out ignore))
                return true;

            HelpLink.LinkType ignore2;

            if (Enum.TryParse(content, true, out ignore2))
                return true;

            Platform ignore3;

            return Enum.TryParse(content, true, out ignore3);
        }

        /// <summary>
        /// Content "help:key" gives Value "help" and Attribute "key"; with no ':' Attribute stays
        /// null.
        /// </summary>
        static Tag.NameData GetTagName(string markup, string content)
        {
            int tagNameSeparator = content.IndexOf(TAG_SEPARATOR);

            if (tagNameSeparator == -1)
                return new Tag.NameData { Value = content };

            return new Tag.NameData
            {
                Value = content.Substring(0, tagNameSeparator),
                Attribute = content.Substring(tagNameSeparator + 1)
            };
        }

        /// <summary>
        /// A link-type tag with a null or empty attribute is the release-notes form that
        /// ConvertReleaseNotesTagsToGuiHelpTags rewrites.
        /// </summary>
        static bool IsReleaseNotesLink(Tag tag)
        {
            HelpLink.LinkType linkType;

            if (!Enum.TryParse(tag.Name.Value, true, out linkType))
                return false;

            return string.IsNullOrEmpty(tag.Name.Attribute);
        }

        static bool IsHelpLink(Tag tag)
        {
            HelpLink.LinkType linkType;
            return Enum.TryParse(tag.Name.Value, true, out linkType);
        }

        static bool IsHelpFormat(Tag tag)
        {
            HelpFormat.FormatType format;
            return Enum.TryParse(tag.Name.Value, true, out format);
        }

        static bool IsPlatformTag(Tag tag)
        {
            Platform platform;
            return Enum.TryParse(tag.Name.Value, true, out platform);
        }

        static bool ShouldWritePlatformTag(Tag tag, Platform platform)
        {
            Platform platformFromTag;

            if (!Enum.TryParse(tag.Name.Value, true, out platformFromTag))
                return false;

            return platformFromTag == platform;
        }

        /// <summary>
        /// Link joins the tag name as written, ':' and the attribute, e.g. "help:key". Length is
        /// the inner text's length, which is also its length in CleanText because the text is
        /// copied unchanged.
        /// </summary>
        static HelpLink BuildHelpLink(Tag tag, int cleanTextIndex)
        {
            return new HelpLink
            {
                Position = cleanTextIndex,
                Length = tag.TextLength,
                Link = tag.Name.Value + TAG_SEPARATOR + tag.Name.Attribute
            };
        }

        /// <summary>
        /// Produces one block per non-empty line, so a style never spans a line break. Example:
        /// text "ab\n\ncd" starting at 10 gives blocks (10,2) and (14,2). Each '\n' advances the
        /// index by one but gets no block.
        /// </summary>
        static List<HelpFormat> BuildHelpFormats(
            Tag tag,
            string markup,
            int cleanTextIndex)
        {
            string cleanTagText = markup.Substring(tag.TextStartIndex, tag.TextLength);

            string[] lines = cleanTagText.Split(
                new[] { '\n' }, StringSplitOptions.None);

            List<HelpFormat> formatBlocks = new List<HelpFormat>();

            foreach (string line in lines)
            {
                if (line.Length > 0)
                    formatBlocks.Add(BuildHelpFormat(cleanTextIndex, line.Length, tag.Name));

                cleanTextIndex += line.Length + 1;
            }

            return formatBlocks;
        }

        /// <summary>
        /// Type comes from the tag name, ignoring case, with Bold used if it does not parse.
        /// </summary>
        static HelpFormat BuildHelpFormat(
            int position, int length, Tag.NameData name)
        {
            HelpFormat result = new HelpFormat
            {
                Position = position,
                Length = length
            };

            if (!Enum.TryParse(name.Value, true, out result.Type))
                result.Type = HelpFormat.FormatType.Bold;
            return result;
        }

        /// <summary>
        /// Offsets into markup: StartIndex is the opening '[', TextStartIndex and TextLength cover
        /// the inner text, and EndIndex is the closing tag's ']'.
        /// </summary>
        class Tag
        {
            internal class NameData
            {
                internal string Value;
                internal string Attribute;
            }

            internal NameData Name;
            internal int StartIndex;
            internal int EndIndex;
            internal int TextStartIndex;
            internal int TextLength;
        }

        const char TAG_SEPARATOR = ':';
        const char START_OF_TAG_MARK = '[';
        const char END_OF_TAG_MARK = ']';

        static readonly ILog mLog = LogManager.GetLogger("HelpMarkupParser");
    }
}
