/*
 * Turns merge descriptions into EntryData values that hold only a file name and an encoding. Two
 * builders take a contributor's file info, one from a text merge and one from a semantic merge.
 * The two BuildResultEntryData overloads take the result file and result encoding instead, from
 * tool settings or from a semantic merge item. Each call returns a new object.
 */
namespace MergetoolGui.Merge
{
    public static class EntryDataBuilder
    {
        public static Codice.CM.Client.Differences.Graphic.EntryData
            BuildEntryDataFromMergeFileInfo(Codice.CM.Client.Differences.Merge.MergeFileInfo fileInfo)
        {
            return new Codice.CM.Client.Differences.Graphic.EntryData
            {
                File = fileInfo.FileName,
                Encoding = fileInfo.Encoding,
            };
        }

        public static Codice.CM.Client.Differences.Graphic.EntryData
            BuildEntryDataFromSemanticMergeFileInfo(Codice.Tree.SemanticMergeFileInfo fileInfo)
        {
            return new Codice.CM.Client.Differences.Graphic.EntryData
            {
                File = fileInfo.FileName,
                Encoding = fileInfo.Encoding,
            };
        }

        /// <summary>
        /// Uses ResultFile and ResultEncoding, not a contributor's name and encoding.
        /// </summary>
        public static Codice.CM.Client.Differences.Graphic.EntryData BuildResultEntryData(Codice.CM.Client.Differences.Merge.MergeToolInfo toolInfo)
        {
            return new Codice.CM.Client.Differences.Graphic.EntryData
            {
                File = toolInfo.ResultFile,
                Encoding = toolInfo.ResultEncoding,
            };
        }

        /// <summary>
        /// Same mapping as the overload above, for a semantic merge item.
        /// </summary>
        public static Codice.CM.Client.Differences.Graphic.EntryData BuildResultEntryData(Codice.CM.SemanticMerge.Gui.Model.ItemContributors item)
        {
            return new Codice.CM.Client.Differences.Graphic.EntryData
            {
                File = item.ResultFile,
                Encoding = item.ResultEncoding,
            };
        }
    }
}
