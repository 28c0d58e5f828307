// Stand-in for ChildItemByDirAndByNameComparer of the client core (Codice.Client.Commands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class ChildItemByDirAndByNameComparer : IComparer<ChildItem>
    {
        public int Compare(ChildItem x, ChildItem y)
        {
            bool xIsDir = x.Type == EnumRevisionType.Directory;
            bool yIsDir = y.Type == EnumRevisionType.Directory;

            if (xIsDir != yIsDir)
                return xIsDir ? -1 : 1;

            return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
        }
    }
}
