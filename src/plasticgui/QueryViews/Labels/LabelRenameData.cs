using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Labels
{
    /// <summary>
    /// Input for a label rename. As a struct it is copied on assignment and when passed by value,
    /// so setting Result on one copy leaves the other copies unchanged.
    /// </summary>
    public struct LabelRenameData
    {
        public bool Result;

        internal RepositorySpec RepSpec;
        internal MarkerInfo LabelInfo;
        internal string NewName;

        public LabelRenameData(
            RepositorySpec repSpec,
            MarkerInfo labelInfo,
            string newName)
        {
            Result = false;

            RepSpec = repSpec;
            LabelInfo = labelInfo;
            NewName = newName;
        }
    }
}
