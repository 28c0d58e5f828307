using Codice.CM.Common;
using Codice.CM.Common.Update.Partial;
using Codice.CM.WorkspaceServer.DataStore.Trees;

namespace PlasticGui.Gluon.Help.Conditions
{
    // This condition is expensive and can cause the GUI to be slow.
    public static class OutOfDateItemsForGuiHelp
    {
        public static OutOfDateItems Calculate(WorkspaceInfo wkInfo, IPlasticAPI api)
        {
            if (LocalTreesStorage.IsAnyCachedTreeBiggerThan(
                    wkInfo, MAXIMUM_ALLOWED_LOCAL_NODES))
                return null;

            return api.CalculateOutOfDateItems(wkInfo);
        }

        const int MAXIMUM_ALLOWED_LOCAL_NODES = 10000;
    }
}
