// Stand-in for the local information of a change in the client core (Codice.Client.BaseCommands): the file on disk.
using System;

namespace Codice.Client.BaseCommands
{
    public class ChangeLocalInfo
    {
        public bool IsMissing;
        public DateTime LastModifiedUtc;
        public DateTime UtcTimestamp;
    }
}
