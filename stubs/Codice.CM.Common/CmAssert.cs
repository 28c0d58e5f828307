// Stand-in for CmAssert of the client core (Codice.CM.Common): checks of the caller's arguments.
using System;

namespace Codice.CM.Common
{
    public static class CmAssert
    {
        public static void AssertIsNotNull(object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
        }
    }
}
