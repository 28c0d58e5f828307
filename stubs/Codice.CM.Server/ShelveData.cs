// Stand-in for the product's repository server (Codice.CM.Server): a shelve, its changes against the changeset
// it was made on (path to content, null for a deleted file) and the workspace that shelved before a switch.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Server
{
    public class ShelveData
    {
        public ChangesetInfo Info;
        public long BaseChangeset;
        public Dictionary<string, byte[]> Contents;
        public Guid SwitchWorkspaceId;
    }
}
