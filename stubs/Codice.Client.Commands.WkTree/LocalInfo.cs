// Stand-in for the local file information of a workspace tree node (Codice.Client.Commands.WkTree): the size and
// write time the workspace recorded for a loaded file.
using System;

namespace Codice.Client.Commands.WkTree
{
    public class LocalInfo
    {
        public long Size;
        public DateTime LastModifiedUtc;
    }
}
