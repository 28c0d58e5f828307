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
            DiffViewerData result = new DiffViewerData(
                NewEntryData(entry.Left, entry.Path, diffViewManager.GetLeftRevisionData(entry), diffViewManager, defaultEncoding),
                NewEntryData(entry.Right, entry.Path, diffViewManager.GetRightRevisionData(entry), diffViewManager, defaultEncoding));
            result.Extension = System.IO.Path.GetExtension(entry.Path);
            return result;
        }

        static EntryData NewEntryData(
            CodeReviewData data, string path, string file, DiffViewManager diffViewManager, Encoding defaultEncoding)
        {
            EntryData result = new EntryData();
            result.SymbolicName = diffViewManager.GetSymbolicRevInfo(data, path);
            result.File = file;
            result.Encoding = Codice.Client.Common.BaseServices.CalcFileEncoding(file, defaultEncoding);
            return result;
        }
    }
}
