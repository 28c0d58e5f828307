/*
 * Names the user-config subfolder that holds languages.conf.
 */
namespace XDiffGui.Options
{
    internal class SyntaxHighlightConfiguration
    {
        public const string SYNTAX_HIGHLIGHT_FOLDER = "syntaxhighlight";
    }
}
