/*
 * Chooses the syntax highlighting language for a file from its extension, falling back to plain
 * text for files judged big.
 */
using Codice.CM.Client.Differences;

namespace XDiffGui.Options
{
    public static class SyntaxLanguageFactory
    {
        public static Language GetSyntaxLanguage(long fileSize, string extension)
        {
            IBigFileChecker bigFileChecker = new BigFileChecker();

            // Big files get plain text whatever their extension.
            if (bigFileChecker.IsBigFile(extension, fileSize))
                return Language.PlainText;

            return LanguageString.FromExtension(extension);
        }
    }
}
