// Stand-in for LoadHistoryComments of the client core (Codice.Client.Commands), which is not part of this project.
using System;
using System.Collections;

using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public static class LoadHistoryComments
    {
        public static void ForMovedAndRemovedRealizationInfo(RepositoryInfo repInfo, IList movedRealizations, IList removedRealizations)
        {
            // The server answers moves and removals with the comments of their changesets already.
        }
    }
}
