// Stand-in for ObjectDrawInfo of the client core (Codice.Client.BaseCommands.BranchExplorer): an object placed by the branch explorer layout.
using System;
using System.Drawing;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class ObjectDrawInfo
    {
        public Guid Guid;
        public object Tag;
        public Rectangle Bounds;
    }
}
