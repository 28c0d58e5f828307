// Stand-in for CannotPerformPartialCheckinException of the client core (Codice.Client.Common): a merge's changes must be checked in together.
using System;

namespace Codice.Client.Common
{
    public class CannotPerformPartialCheckinException : Exception
    {
    }
}
