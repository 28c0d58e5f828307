/*
 * Feeds markup strings through HelpMarkupParser and checks the resulting HelpData. Tags are
 * stripped to give CleanText, and each formatted block or link keeps a Position and Length that
 * index into that stripped text, not into the raw markup. The platform argument decides which
 * platform-tagged sections are kept.
 */
using PlasticGui.Help;
using Xunit;

namespace PlasticGui.Tests
{
    public class HelpMarkupTests
    {
        [Fact]
        public void MarkupBecomesCleanTextWithFormatsAndLinks()
        {
            HelpData data = HelpMarkupParser.GetHelpDataFromMarkup(
                "Use [bold]branches[/bold] to work. See [link:https://example.org]the guide[/link]." +
                "[windows] Press F5.[/windows][linux] Press F6.[/linux]",
                HelpMarkupParser.Platform.Linux);

            // With the Linux platform the Windows section is dropped and the Linux section is kept
            // with its leading space, which gives "the guide. Press F6." at the end.
            Assert.Equal("Use branches to work. See the guide. Press F6.", data.CleanText);

            HelpFormat bold = Assert.Single(data.FormattedBlocks);
            Assert.Equal(HelpFormat.FormatType.Bold, bold.Type);
            // "branches" starts at index 4 of the clean text, so the block has Position 4 and
            // Length 8.
            Assert.Equal("branches", data.CleanText.Substring(bold.Position, bold.Length));

            HelpLink link = Assert.Single(data.Links);
            Assert.Equal("link:https://example.org", link.Link);
            Assert.Equal("the guide", data.CleanText.Substring(link.Position, link.Length));
        }

        [Fact]
        public void ReleaseNotesLinksBecomeLinksWithTheirLabels()
        {
            HelpData data = HelpMarkupParser.GetHelpDataFromMarkup(
                "See [link]https://a.org[/link] and [link]https://b.org the notes[/link].",
                HelpMarkupParser.Platform.Linux);

            // A link tag holding only an address shows the address itself, while an address
            // followed by words shows only those words.
            Assert.Equal("See https://a.org and the notes.", data.CleanText);
            // In both forms the Link value keeps the address with a "link:" prefix.
            Assert.Equal(new[] { "link:https://a.org", "link:https://b.org" },
                data.Links.ConvertAll(link => link.Link));
            Assert.Equal("the notes", data.CleanText.Substring(data.Links[1].Position, data.Links[1].Length));
        }

        [Fact]
        public void MultiLineFormatIsSplitPerLine()
        {
            HelpData data = HelpMarkupParser.GetHelpDataFromMarkup(
                "[code]a = 1\nb = 2[/code]", HelpMarkupParser.Platform.Windows);

            // The two lines of the code block give two blocks. The second starts at index 6, just
            // after the newline, and has Length 5.
            Assert.Equal(2, data.FormattedBlocks.Count);
            Assert.Equal(HelpFormat.FormatType.Code, data.FormattedBlocks[1].Type);
            Assert.Equal("b = 2", data.CleanText.Substring(
                data.FormattedBlocks[1].Position, data.FormattedBlocks[1].Length));
        }
    }
}
