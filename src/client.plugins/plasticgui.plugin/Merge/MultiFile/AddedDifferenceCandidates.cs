/*
 * Holds the differences added on the source and on the destination, each in a list that starts
 * empty and whose reference cannot be replaced from outside.
 */
using System.Collections.Generic;

using Codice.CM.Common.Merge;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    public class AddedDifferenceCandidates
    {
        public List<Difference> AddedOnSrc { get; private set; }
        public List<Difference> AddedOnDst { get; private set; }

        public AddedDifferenceCandidates()
        {
            AddedOnSrc = new List<Difference>();
            AddedOnDst = new List<Difference>();
        }
    }
}
