// Stand-in for CannotPerformPartialUndoException of the client core (Codice.Client.Common): a merge's changes must be undone together.
using System;

namespace Codice.Client.Common
{
    public class CannotPerformPartialUndoException : Exception
    {
    }
}
