/*
 * Parses one 'extension:language' line of the custom language file into its two parts, logging the
 * error and returning null when the line cannot be split.
 */
using System;

using Codice.LogWrapper;

namespace XDiffGui.Options
{
    internal class CustomLanguageDefinition
    {
        internal string Extension
        {
            get { return mExtension; }
        }

        internal string Language
        {
            get { return mLanguage; }
        }

        internal static CustomLanguageDefinition Parse(string line)
        {
            try
            {
                // Text after a second colon is ignored and nothing is trimmed. '.xyz:C#' gives
                // '.xyz' and 'C#', but '.xyz: C#' keeps the leading space and later parses as
                // PlainText. A line with no colon, or a null line, throws and is caught below.
                string[] lineItems = line.Split(':');
                return new CustomLanguageDefinition(lineItems[0], lineItems[1]);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Cannot parse custom language definition line [{0}]: {1}",
                    line, ex.Message);
                return null;
            }
        }

        CustomLanguageDefinition(string extension, string language)
        {
            mExtension = extension;
            mLanguage = language;
        }

        string mExtension;
        string mLanguage;

        static ILog mLog = LogManager.GetLogger("CumtomLanguageDefinition");
    }
}
