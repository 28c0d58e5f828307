/*
 * Builds the list of languages offered for highlighting: every Language value whose
 * TextMateLanguageId is non-null, plus PlainText.
 */
using System;
using System.Collections.Generic;

namespace XDiffGui.Options
{
    public static class TextMateSupportedLanguages
    {
        public static IEnumerable<Language> Get()
        {
            List<Language> result = new List<Language>();

            // Enum.GetValues yields values in ascending numeric order, and a new list is built on
            // each call.
            foreach (Language language in Enum.GetValues(typeof(Language)))
            {
                // Added explicitly because its id is null, so the check below would drop it.
                if (language == Language.PlainText)
                {
                    result.Add(language);
                    continue;
                }

                if (TextMateLanguageId.Get(language) != null)
                    result.Add(language);
            }

            return result;
        }
    }
}
