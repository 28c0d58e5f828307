/*
 * Finds the Java version in `java -version` output. It uses the first line that contains a quoted
 * version and maps old "1.x" numbering to x. It returns -1 when the text is empty or holds nothing
 * it can parse.
 */
using System;
using System.Text.RegularExpressions;

namespace Codice.CM.SemanticMerge
{
    public static class JavaVersionParser
    {
        public static int ParseVersion(string javaVersionOutput)
        {
            if (string.IsNullOrEmpty(javaVersionOutput))
                return INVALID_VERSION;

            string[] lines = javaVersionOutput.Split(
                new[] { Environment.NewLine }, StringSplitOptions.None);

            foreach (string line in lines)
            {
                string extractVersion = TryExtractVersion(line);

                if (string.IsNullOrEmpty(extractVersion))
                {
                    continue;
                }

                return ParseVersionLine(extractVersion);
            }

            return INVALID_VERSION;
        }

        static string TryExtractVersion(string line)
        {
            // we want to extract the version part, without patch, example:
            // openjdk version "11.0.10"
            Regex regexVersion = new Regex(
                "\"(?<version>[0-9]+(\\.[0-9]+\\.[0-9]+)*)(?=_|\")");
            // The lookahead needs "_" or the closing quote right after the number. "17" and
            // "11.0.10" match, and "1.8.0_292" yields 1.8.0, but a two-part "1.8" followed by a
            // quote does not match.
            Match match = regexVersion.Match(line);

            // Concatenating with "" gives the group's text, or an empty string when the line has
            // no match.
            return "" + match.Groups["version"];
        }

        static int ParseVersionLine(string versionLine)
        {
            // Version.TryParse needs at least two parts, so "17" becomes "17.0.0".
            if (!versionLine.Contains("."))
                versionLine += ".0.0";

            Version version;
            if (!Version.TryParse(versionLine, out version))
                return INVALID_VERSION;

            // Example: 1.8.0 gives 8 and 11.0.10 gives 11.
            return version.Major == 1 ?
                version.Minor :
                version.Major;
        }

        const int INVALID_VERSION = -1;
    }
}
