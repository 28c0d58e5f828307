// Stand-in for DiffViewReviewDiffInfoFactory of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;
using System.Text;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public static class DiffViewReviewDiffInfoFactory
    {
        public static DiffViewerData GetXlinkDiffInfo(DiffViewEntry entry, DiffViewManager diffViewManager)
        {
            throw new NotSupportedException("GetXlinkDiffInfo is not stood in");
        }

        public static DiffViewerData GetFileDiffInfo(DiffViewEntry entry, DiffViewManager diffViewManager, Encoding defaultEncoding)
        {
            throw new NotSupportedException("GetFileDiffInfo is not stood in");
        }
    }
}
