// Stand-in for ChangedFileChecker of the client core (Codice.Client.BaseCommands): a loaded file is changed when
// its size or write time on disk differ from the ones the workspace recorded.
using System.IO;

using Codice.Client.Commands.WkTree;

namespace Codice.Client.BaseCommands
{
    public static class ChangedFileChecker
    {
        public static bool IsChanged(LocalInfo localInfo, string path, bool bIsDynamic, bool checkIfEquivalent)
        {
            FileInfo file = new FileInfo(path);
            if (!file.Exists)
                return false;

            if (localInfo == null)
                return true;

            return file.Length != localInfo.Size || file.LastWriteTimeUtc != localInfo.LastModifiedUtc;
        }
    }
}
