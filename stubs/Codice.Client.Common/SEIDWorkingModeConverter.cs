// Stand-in for SEIDWorkingModeConverter of the client core (Codice.Client.Common): reads a working mode written in a .conf file.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class SEIDWorkingModeConverter
    {
        public static SEIDWorkingMode GetEnumWorkingMode(string workingMode)
        {
            SEIDWorkingMode result;
            if (Enum.TryParse(workingMode, true, out result))
                return result;

            return SEIDWorkingMode.Unassigned;
        }
    }
}
