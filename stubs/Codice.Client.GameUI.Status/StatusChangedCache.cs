// Stand-in for StatusChangedCache of the client core (Codice.Client.GameUI.Status): the changed items of a workspace; the stand-in workspace keeps no checkouts, so it holds none.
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
