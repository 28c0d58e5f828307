/*
 * Checks how a syntax language is resolved from a file extension, overridden by languages.conf in
 * the user config folder, mapped to a TextMate id, and turned into a MIME type, where a size limit
 * in mergetool.conf forces plain text.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Utils;
using XDiffGui.Options;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class LanguageTablesTests
    {
        [Fact]
        public void SyntaxLanguageComesFromTheExtensionAndLanguagesConf()
        {
            TextDiffToolTests.WithConfigFolder("unused.conf", "", () =>
            {
                Assert.Equal(Language.CSharp, LanguageString.FromExtension(".cs"));
                Assert.Equal(Language.PlainText, LanguageString.FromExtension(".tpl"));

                // A comment line and a line without a colon sit before the .cs entry, and that
                // entry is still honoured, so parsing carries on past them; the file is written
                // after the earlier lookups, and later lookups must see it.
                File.WriteAllText(
                    UserConfigFolder.GetSubFolderFile("syntaxhighlight", "languages.conf"),
                    "# custom languages\n.tpl:Python v3.x\nno language here\n.cs:C\n");
                // Uppercase .TPL still matches the .tpl entry, so extension matching ignores case.
                Assert.Equal(Language.Python3, LanguageString.FromExtension(".TPL"));
                Assert.Equal(Language.C, LanguageString.FromExtension(".cs"));

                Assert.Equal("python", TextMateLanguageId.Get(LanguageString.FromExtension(".tpl")));
                Assert.Equal("csharp", TextMateLanguageId.Get(Language.CSharp));
            });
        }

        [Fact]
        public void EveryLanguageNameReadsBackAndTextMateListsOnlyKnownIds()
        {
            // Every enum value must survive a round trip through its string name.
            foreach (Language language in Enum.GetValues(typeof(Language)))
                Assert.Equal(language, LanguageString.FromString(LanguageString.FromLanguage(language)));

            List<Language> supported = new List<Language>(TextMateSupportedLanguages.Get());
            Assert.Contains(Language.PlainText, supported);
            Assert.Contains(Language.CSharp, supported);
            // PlainText is the one supported entry allowed to have no TextMate id.
            Assert.True(supported.TrueForAll(l => l == Language.PlainText || TextMateLanguageId.Get(l) != null));
            Assert.True(supported.Count < Enum.GetValues(typeof(Language)).Length);
        }

        [Fact]
        public void MimeTypeFollowsTheSyntaxLanguageAndABigFileIsPlainText()
        {
            // big_file_size=20 falls between the two files: small.cs holds 11 characters and
            // big.cs 23, all ASCII, so only big.cs crosses the limit and is reported as text/plain
            // despite its .cs extension.
            TextDiffToolTests.WithConfigFolder("mergetool.conf", "big_file_size=20\n", () =>
            {
                string small = UserConfigFolder.GetSubFolderFile("src", "small.cs");
                string big = UserConfigFolder.GetSubFolderFile("src", "big.cs");
                File.WriteAllText(small, "class A { }");
                File.WriteAllText(big, "class B { int mValue; }");

                Assert.Equal("text/x-csharp", XDiffGui.MimeType.GetMimeType(small));
                Assert.Equal("text/plain", XDiffGui.MimeType.GetMimeType(big));
            });
        }
    }
}
