// Stand-in for CheckinFlags of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum CheckinFlags
    {
        Recurse = 1,
        Partial = 2,
        DontUpdateCheckouts = 4,
        CheckOutAsCheckedIn = 8,
        UpdateBeforeCheckin = 16
    }
}
