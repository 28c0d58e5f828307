/*
 * Contract that writes a RevisionInfo's content into a given temporary file path.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    public interface IGetRevisionContent
    {
        void WriteToTemporaryFile(RevisionInfo revInfo, string tmpFile);
    }
}
