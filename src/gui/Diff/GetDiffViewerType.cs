/*
 * Chooses which kind of viewer a diff entry needs, and answers two yes/no questions based on that
 * choice. From first checks whether both sides exist. One-sided entries get a content viewer
 * chosen by the right side's type. Two-sided entries get a diff viewer chosen by the left side's
 * data type, with an image check by path before falling back to binary.
 */
using Codice.Client.BaseCommands.Differences;
using Codice.Utils;
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public static class GetDiffViewerType
    {
        /// <summary>
        /// True only for the single-side content viewers: text, binary and directory.
        /// </summary>
        public static bool IsContentType(
            DiffViewEntry entry,
            IPreviewGeneratorFactory previewGeneratorFactory)
        {
            DiffViewerType diffViewerType = From(entry, previewGeneratorFactory);

            if (diffViewerType == DiffViewerType.TextContent ||
                diffViewerType == DiffViewerType.BinContent ||
                diffViewerType == DiffViewerType.DirContent)
                return true;

            return false;
        }

        /// <summary>
        /// True for text and directory viewers, both diff and content; image, binary, xlink and
        /// None give false.
        /// </summary>
        public static bool IsCommentsSupportedType(
            DiffViewEntry entry,
            IPreviewGeneratorFactory previewGeneratorFactory)
        {
            DiffViewerType diffViewerType = From(entry, previewGeneratorFactory);

            if (diffViewerType == DiffViewerType.TextDiff ||
                diffViewerType == DiffViewerType.TextContent ||
                diffViewerType == DiffViewerType.DirDiff ||
                diffViewerType == DiffViewerType.DirContent)
                return true;

            return false;
        }

        public static DiffViewerType From(
            DiffViewEntry entry,
            IPreviewGeneratorFactory previewGeneratorFactory)
        {
            if (entry == null)
                return DiffViewerType.None;

            // A missing left revision or right spec means only one side can be shown, so the right
            // side's type picks the content viewer; xlink changes are checked first.
            if (entry.Left.Revision == null || entry.Right.RevSpec == null)
            {
                if (entry.IsXlinkChangedEntry())
                    return DiffViewerType.XlinkDiff;

                switch (entry.Right.DataType)
                {
                    case EnumRevisionType.enDirectory:
                        return DiffViewerType.DirContent;
                    case EnumRevisionType.Text:
                        return DiffViewerType.TextContent;
                    default:
                        return DiffViewerType.BinContent;
                }
            }

            if (entry.Left.DataType == EnumRevisionType.enDirectory)
                return DiffViewerType.DirDiff;

            // Symbolic links are compared as text.
            if (entry.Left.DataType == EnumRevisionType.Text ||
                entry.Left.DataType == EnumRevisionType.enLink)
                return DiffViewerType.TextDiff;

            if (SupportedImageDiffFormats.IsSupported(
                entry.Path, previewGeneratorFactory))
                return DiffViewerType.ImageDiff;

            return DiffViewerType.BinDiff;
        }
    }
}
