// Stand-in for SupportedImageDiffFormats of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.Client.BaseCommands.Differences;

namespace Codice.Client.Common
{
    public static class SupportedImageDiffFormats
    {
        public static bool IsSupportedExtension(string extension, IPreviewGeneratorFactory previewGeneratorFactory)
        {
            throw new NotSupportedException("IsSupportedExtension is not stood in");
        }
    }
}
