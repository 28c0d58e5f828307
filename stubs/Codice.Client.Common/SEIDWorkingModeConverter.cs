// Stand-in for SEIDWorkingModeConverter of the client core (Codice.Client.Common): the working mode named in client.conf.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class SEIDWorkingModeConverter
    {
        public static SEIDWorkingMode GetEnumWorkingMode(string workingMode)
        {
            SEIDWorkingMode result;
            return Enum.TryParse(workingMode, true, out result) ? result : SEIDWorkingMode.NameWorkingMode;
        }
    }
}
