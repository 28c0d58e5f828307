/*
 * Fetches localized help text for a key from a guihelp.<culture>.txt file. The key is resolved
 * through HelpKeyLoader to its stored reference, and a learn-more list built from related keys is
 * appended. The result is still markup: the list uses [bold] and [help:key] tags for
 * HelpMarkupParser. ReplaceParameters fills {name} placeholders, and GetLocalizationFile picks the
 * culture file or an English fallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.Help
{
    public class HelpReader
    {
        /// <summary>
        /// A missing file is logged and gives an empty string.
        /// </summary>
        public static string LoadKey(
            string key, List<string> relatedKeys, string file)
        {
            if (!File.Exists(file))
            {
                mLog.ErrorFormat(
                    "Can't find the expected localization file '{0}' to " +
                    "load key '{1}'", file, key);

                return string.Empty;
            }

            return GetContents(key, relatedKeys, file);
        }

        /// <summary>
        /// Each "{key}" is replaced by its value, e.g. a "name" entry of "main" turns "Branch
        /// {name}" into "Branch main". Null or empty parameters return the text unchanged.
        /// </summary>
        public static string ReplaceParameters(
            string helpText,
            Dictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return helpText;

            foreach (string parameter in parameters.Keys)
            {
                helpText = helpText.Replace(
                    "{" + parameter + "}",
                    parameters[parameter]);
            }

            return helpText;
        }

        /// <summary>
        /// The heading is written whenever keys is non-empty, even if no title loads. Keys with an
        /// empty title are left out. Each link uses the original key, not its reference.
        /// </summary>
        public static string BuildLearnMoreSection(string file, List<string> keys)
        {
            if (keys == null || keys.Count == 0)
                return string.Empty;

            StringBuilder builder = new StringBuilder();

            builder.AppendLine();
            builder.AppendFormat(
                "[bold]{0}[/bold]",
                PlasticLocalization.GetString(PlasticLocalization.Name.LearnMore));
            builder.AppendLine();

            foreach (string key in keys)
            {
                string reference = TryGetReferenceForKey(
                    key, file);

                string title = HelpKeyLoader.LoadTitleFromKey(
                    file, reference);

                if (string.IsNullOrEmpty(title))
                    continue;

                builder.AppendFormat("* [help:{0}]{1}[/help]", key, title);
                builder.AppendLine();
            }

            return builder.ToString();
        }

        /// <summary>
        /// Only the culture file's existence is checked. The fallback path is returned unchecked,
        /// and LoadKey logs it if it is missing.
        /// </summary>
        public static string GetLocalizationFile(string culture)
        {
            string localizationFile = Path.Combine(
                LocalizationDirectory.Get(), 
                "guihelp." + culture + ".txt");

            return File.Exists(localizationFile) ?
                localizationFile :
                Path.Combine(LocalizationDirectory.Get(),
                    FALLBACK_LOCALIZATION_FILE);
        }

        /// <summary>
        /// An unknown reference gives an empty string with no learn-more section.
        /// </summary>
        static string GetContents(
            string key,
            List<string> relatedKeys,
            string file)
        {
            string reference = TryGetReferenceForKey(key, file);

            string helpContentsForKey;

            if (!HelpKeyLoader.TryLoadKey(
                file, reference, out helpContentsForKey))
            {
                mLog.ErrorFormat(
                    "Unable to find key '{0}' in file '{1}'", reference, file);
                return string.Empty;
            }

            return helpContentsForKey + BuildLearnMoreSection(file, relatedKeys);
        }

        /// <summary>
        /// A key with no stored reference is used as it is.
        /// </summary>
        static string TryGetReferenceForKey(string key, string file)
        {
            string reference = HelpKeyLoader.LoadReferenceFromKey(file, key);
            return string.IsNullOrEmpty(reference) ? key : reference;
        }

        const string FALLBACK_LOCALIZATION_FILE = "guihelp.en.txt";

        static readonly ILog mLog = LogManager.GetLogger("HelpReader");
    }
}
