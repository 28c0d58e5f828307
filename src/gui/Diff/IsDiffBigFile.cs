/*
 * Decides whether a review revision counts as a big file for diffing: no data or no revision means
 * no, a supported image diff extension means no, and otherwise the checker judges by extension and
 * revision size.
 */
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.CM.Client.Differences;
using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public static class IsDiffBigFile
    {
        public static bool Check(
            CodeReviewData data,
            string extension,
            IBigFileChecker bigFileChecker,
            IPreviewGeneratorFactory previewGeneratorFactory)
        {
            if (data == null || data.Revision == null)
                return false;

            if (SupportedImageDiffFormats.IsSupportedExtension(extension, previewGeneratorFactory))
                return false;

            return bigFileChecker.IsBigFile(extension, data.Revision.Size);
        }
    }
}
