// Stand-in for DownloadFileInfo of the client core (Codice.Client.BaseCommands.Download): a revision to download and where it went.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Download
{
    public class DownloadFileInfo
    {
        public DownloadFileInfo(
            string server, RepId repId, long revId, long size, string hash,
            EnumRevisionType type, bool bIsExecutable, string outputFile, bool bUseCache)
        {
            Server = server;
            RepId = repId;
            RequestedRevId = revId;
            outputfile = outputFile;
        }

        public readonly string Server;
        public readonly RepId RepId;
        public readonly long RequestedRevId;
        public readonly string outputfile;
        public bool IsCorrect;
        public string error;
    }
}
