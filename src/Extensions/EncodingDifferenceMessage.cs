/*
 * Formats the localized warning that two diff sides use different encodings, naming each side by
 * its encoding name or by the localized None text.
 */
using System.Text;

using Codice.CM.Common;

namespace MergetoolGui
{
    public class EncodingDifferenceMessage
    {
        public static string GetEncodingDifferencesMessage(Encoding leftEncoding, Encoding rightEncoding)
        {
            string leftName = leftEncoding == null
                ? MergetoolLocalization.GetString(MergetoolLocalization.Name.None)
                : leftEncoding.EncodingName;

            // An encoding with a non-empty preamble writes a byte order mark, so " with BOM" is
            // appended. This tells apart two encodings that share a name but differ in BOM
            // handling.
            if (HasBOM(leftEncoding))
                leftName += WITH_BOM_ID;

            string rightName = rightEncoding == null
                ? MergetoolLocalization.GetString(MergetoolLocalization.Name.None)
                : rightEncoding.EncodingName;

            if (HasBOM(rightEncoding))
                rightName += WITH_BOM_ID;

            return MergetoolLocalization.GetString(
                    MergetoolLocalization.Name.MergeToolDiffWindowsDoesNotHaveSameEncoding,
                    leftName, rightName);
        }

        static bool HasBOM(Encoding encoding)
        {
            if (encoding == null)
                return false;

            return encoding.GetPreamble().Length > 0;
        }

        const string WITH_BOM_ID = " with BOM";
    }
}
