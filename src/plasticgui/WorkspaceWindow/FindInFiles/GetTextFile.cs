/*
 * Wraps the left or right revision contents of a diff entry as TextFile objects for the finder to
 * search, fetching those contents through the diff view manager. Each side gets its encoding from
 * the fetched data through BaseServices.CalcFileEncoding, with the encoding set in the GUI
 * configuration passed as the default.
 */
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.CM.Client.Differences;
using Codice.CM.Common;
using System.Text;

namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public class GetTextFile : Finder.IGetTextFile
    {
        public GetTextFile(DiffViewManager diffViewManager)
        {
            mDiffViewManager = diffViewManager;
        }

        TextFile Finder.IGetTextFile.ForLeftRevision(DiffViewEntry entry)
        {
            string leftData = mDiffViewManager.GetLeftRevisionData(entry);

            return new TextFile(
                leftData,
                Codice.CM.Client.Differences.ComparisonMethodTypes.RecognizeAll,
                BaseServices.CalcFileEncoding(leftData, GetDefaultEncoding()));
        }

        TextFile Finder.IGetTextFile.ForRightRevision(DiffViewEntry entry)
        {
            string rightData = mDiffViewManager.GetRightRevisionData(entry);

            return new TextFile(
                rightData,
                Codice.CM.Client.Differences.ComparisonMethodTypes.RecognizeAll,
                BaseServices.CalcFileEncoding(rightData, GetDefaultEncoding()));
        }

        /// <summary>
        /// Read again on every call, so a change to the configured encoding applies to the next
        /// file fetched.
        /// </summary>
        static Encoding GetDefaultEncoding()
        {
            return EncodingManager.GetEncodingFromType(
                PlasticGuiConfig.Get().Configuration.Encoding);
        }

        readonly DiffViewManager mDiffViewManager;
    }
}
