/*
 * Builds parsed HelpData for a HelpEntry. It loads the entry's localized text, with related
 * entries added as a learn-more list. It then substitutes text parameters, turns CRLF into LF and
 * parses the markup for the given platform.
 */
using System.Collections.Generic;

using Codice.Client.Common;

namespace PlasticGui.Help
{
    public static class HelpDataFromHelpEntry
    {
        public static HelpData Get(
            HelpEntry entry,
            List<HelpEntry> relatedHelp,
            Dictionary<string, string> textParameters,
            HelpMarkupParser.Platform platform)
        {
            string help = LoadKey(entry, relatedHelp);

            help = HelpReader.ReplaceParameters(help, textParameters);
            // BuildHelpFormats splits lines on '\n' alone, so converting first keeps a stray '\r'
            // out of each formatted line.
            help = help.Replace("\r\n", "\n");

            return HelpMarkupParser.GetHelpDataFromMarkup(
                help, platform);
        }

        /// <summary>
        /// Keys are the enum names produced by ToString, and the localization file is picked from
        /// the client's language.
        /// </summary>
        static string LoadKey(HelpEntry entry, List<HelpEntry> relatedHelp)
        {
            return HelpReader.LoadKey(
                entry.ToString(),
                relatedHelp.ConvertAll(related => related.ToString()),
                HelpReader.GetLocalizationFile(GetClientLanguage.ToUse()));
        }
    }
}
