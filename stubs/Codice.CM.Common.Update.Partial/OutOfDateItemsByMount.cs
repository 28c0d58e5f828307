// Stand-in for OutOfDateItemsByMount of the client core (Codice.CM.Common.Update.Partial), which is not part of this project.
using System.Collections.Generic;
using Codice.CM.Common.Merge;

namespace Codice.CM.Common.Update.Partial
{
    public class OutOfDateItemsByMount
    {
        public string MountPath = "/";
        public Codice.CM.Common.Mount.MountPointWithPath Mount;
        public List<Difference> Added = new List<Difference>();
        public List<Difference> Moved = new List<Difference>();
        public List<Difference> Deleted = new List<Difference>();
        public List<Difference> Changed = new List<Difference>();
    }
}
