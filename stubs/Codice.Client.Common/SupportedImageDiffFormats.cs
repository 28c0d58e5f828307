// Stand-in for SupportedImageDiffFormats of the client core (Codice.Client.Common): the image formats the image diff
// viewer shows (the common bitmap formats; the preview generators of the stand-in add none).
using System;
using System.IO;

using Codice.Client.BaseCommands.Differences;

namespace Codice.Client.Common
{
    public static class SupportedImageDiffFormats
    {
        public static bool IsSupported(string path, IPreviewGeneratorFactory previewGeneratorFactory)
        {
            return IsSupportedExtension(Path.GetExtension(path), previewGeneratorFactory);
        }

        public static bool IsSupportedExtension(string extension, IPreviewGeneratorFactory previewGeneratorFactory)
        {
            return Array.IndexOf(IMAGE_EXTENSIONS, (extension ?? string.Empty).ToLowerInvariant()) >= 0;
        }

        static readonly string[] IMAGE_EXTENSIONS = new string[] {
            ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".ico" };
    }
}
