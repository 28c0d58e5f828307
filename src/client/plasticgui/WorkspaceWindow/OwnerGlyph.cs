/*
 * Gives an owner name an avatar color and an initial letter. The color is chosen from a
 * twelve-entry palette by string hash, and the initial is the first character in upper case.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace PlasticGui.WorkspaceWindow
{
    public static class OwnerGlyph
    {
        public static ArgbColor GetColor(string text)
        {
            // Null or empty text gets the first palette entry, and GetInitialChar gives it "?".
            if (String.IsNullOrEmpty(text))
                return mColors[0];

            // Equal strings within one run hash alike and so share a color. For example, a hash
            // whose absolute value is 25 gives index 25 % 12 = 1.
            int index = Math.Abs(text.GetHashCode()) % mColors.Count;
            return mColors[index];
        }

        public static string GetInitialChar(string text)
        {
            if (String.IsNullOrEmpty(text))
                return "?";

            // Takes only the first UTF-16 char and upper-cases it with the current culture.
            return text.Substring(0, 1).ToUpper();
        }

        static List<ArgbColor> mColors = new List<ArgbColor>
        {
            new ArgbColor(255, 121, 134, 203),
            new ArgbColor(255, 240, 98, 146),
            new ArgbColor(255, 94, 151, 246),
            new ArgbColor(255, 186, 104, 200),
            new ArgbColor(255, 255, 138, 101),
            new ArgbColor(255, 246, 191, 38),
            new ArgbColor(255, 77, 182, 172),
            new ArgbColor(255, 174, 213, 129),
            new ArgbColor(255, 77, 208, 225),
            new ArgbColor(255, 144, 164, 174),
            new ArgbColor(255, 224, 96, 85),
            new ArgbColor(255, 159, 168, 218),
        };
    }
}
