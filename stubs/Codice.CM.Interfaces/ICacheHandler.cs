// Stand-in for ICacheHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using Codice.CM.Common;
using Codice.Client.BaseCommands.IssueTracker;

namespace Codice.CM.Interfaces
{
    public interface ICacheHandler
    {
        void GetObjectsData(string server, RepId id, long[] revIds, EnumDataType[] types, ulong[] segments);
    }
}
