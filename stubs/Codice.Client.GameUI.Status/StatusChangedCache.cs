// Stand-in for StatusChangedCache of the client core (Codice.Client.GameUI.Status): the checked-out items of a workspace; it holds none (the explorer status shows no checkouts).
using System;

using Codice.CM.Common.Mount;
using Codice.Client.Commands.Tree;

namespace Codice.Client.GameUI.Status
{
    public class StatusChangedCache
    {
        public static StatusChangedCache Build(MountPointId mountId, TreeChangedNode changedTree)
        {
            return new StatusChangedCache();
        }
    }
}
