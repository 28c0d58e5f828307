// Stand-in for DefaultMovedMatchingOptions of the client core (Codice.Client.BaseCommands.SearchChanges), which is not part of this project.
using System;

using Codice.Client.Commands;

namespace Codice.Client.BaseCommands.SearchChanges
{
    public static class DefaultMovedMatchingOptions
    {
        public static MovedMatchingOptions Build()
        {
            throw new NotSupportedException("Build is not stood in");
        }
    }
}
