// Stand-in for DiffViewReviewDiffInfoFactory of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System.Text;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public static class DiffViewReviewDiffInfoFactory
    {
        // Each side's xlink target as text in a temp file.
        public static DiffViewerData GetXlinkDiffInfo(DiffViewEntry entry, DiffViewManager diffViewManager)
        {
            DiffViewerData result = new DiffViewerData(
                NewXlinkEntryData(entry.Left, entry.Path, diffViewManager),
                NewXlinkEntryData(entry.Right, entry.Path, diffViewManager));
            result.DeleteLeftFile = true;
            result.DeleteRightFile = true;
            return result;
        }

        public static DiffViewerData GetFileDiffInfo(DiffViewEntry entry, DiffViewManager diffViewManager, Encoding defaultEncoding)
        {
            DiffViewerData result = new DiffViewerData(
                NewEntryData(entry.Left, entry.Path, diffViewManager.GetLeftRevisionData(entry), diffViewManager, defaultEncoding),
                NewEntryData(entry.Right, entry.Path, diffViewManager.GetRightRevisionData(entry), diffViewManager, defaultEncoding));
            result.Extension = System.IO.Path.GetExtension(entry.Path);
            return result;
        }

        static EntryData NewXlinkEntryData(CodeReviewData data, string path, DiffViewManager diffViewManager)
        {
            EntryData result = new EntryData();
            result.SymbolicName = diffViewManager.GetSymbolicRevInfo(data, path);
            result.File = Codice.Client.Common.BaseServices.GetTmpFilePathWithExtension(".txt");
            System.IO.File.WriteAllText(result.File, ((CodeReviewXlinkData)data).XlinkData);
            result.Encoding = Encoding.UTF8;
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
