// Stand-in for StatusContainer of the client core's foreign SCM sync (Codice.Foreign): the status, phases,
// result and error of a running sync.
using System;
using System.Collections.Generic;

namespace Codice.Foreign
{
    public class StatusContainer
    {
        public SyncStatus Status;
        public Exception Exception;
        public SyncResult Result;

        public List<SyncPhase> GetUpdates()
        {
            lock (mPhases)
                return new List<SyncPhase>(mPhases);
        }

        public SyncPhase StartPhase(PhaseIdentifier name, long total)
        {
            SyncPhase result = new SyncPhase();
            result.Name = name;
            result.Total = total;
            result.IsIndeterminate = total == 0;

            lock (mPhases)
                mPhases.Add(result);

            return result;
        }

        readonly List<SyncPhase> mPhases = new List<SyncPhase>();
    }
}
