// Stand-in for WellKnownGuids of the client core (Codice.CM.Common): the GUID of the product's main branch (the in-process
// store gives every branch, main too, a GUID of its own).
using System;

namespace Codice.CM.Common
{
    public static class WellKnownGuids
    {
        public static readonly Guid MainBranch = new Guid("5ac0b7f0-1b7c-4c8e-9a0c-6d2a1e6f9b01");
    }
}
