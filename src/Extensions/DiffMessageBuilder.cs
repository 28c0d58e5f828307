/*
 * Builds the status message for a diff view by appending two notes to diffData.Message. One note
 * says both sides are identical when no differences were found, and the other says the two sides
 * use different encodings. Parts are joined with single spaces and null or empty parts are
 * dropped, so when no part is present the result can be null.
 */
using System.Text;

using Codice.Client.Common;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;

namespace MergetoolGui
{
    public static class DiffMessageBuilder
    {
        public static string AppendContentRelatedMessages(
           DiffViewerData diffData,
           bool bHasDifferences)
        {
            string contentRelatedMsg = ConcatMessages(
                GetIdenticalMessage(diffData, bHasDifferences),
                GetEncodingMessage(diffData));

            return ConcatMessages(diffData.Message, contentRelatedMsg);
        }

        static string GetEncodingMessage(DiffViewerData diffData)
        {
            if (!HasEncodingDifferences(diffData))
                return null;

            // The raw encodings are passed on, so a null side is named with the localized None
            // text rather than with the default encoding's name.
            return EncodingDifferenceMessage.GetEncodingDifferencesMessage(
                    diffData.Left.Encoding, diffData.Right.Encoding);
        }

        static string GetIdenticalMessage(DiffViewerData diffData, bool bHasDifferences)
        {
            if (bHasDifferences)
                return null;

            return MergetoolLocalization.GetString(MergetoolLocalization.Name.MergeToolDiffWindowsAreIdentical);
        }

        static bool HasEncodingDifferences(DiffViewerData diffData)
        {
            if (diffData == null)
                return false;

            if (diffData.Left == null || diffData.Right == null)
                return false;

            Encoding leftClientEncoding = diffData.Left.Encoding;
            // A null encoding is treated as EncodingManager.DefaultEncoding, so a side with no
            // encoding matches a side using the default and raises no message.
            leftClientEncoding = leftClientEncoding == null
                ? EncodingManager.DefaultEncoding
                : leftClientEncoding;

            Encoding rightClientEncoding = diffData.Right.Encoding;
            rightClientEncoding = rightClientEncoding == null 
                ? EncodingManager.DefaultEncoding
                : rightClientEncoding;

            return !leftClientEncoding.Equals(rightClientEncoding);
        }

        static string ConcatMessages(string msg1, string msg2)
        {
            if (string.IsNullOrEmpty(msg1))
                return msg2;

            if (string.IsNullOrEmpty(msg2))
                return msg1;

            return string.Join(" ", new string[] { msg1, msg2 });
        }
    }
}
