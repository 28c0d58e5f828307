/*
 * Holds an editable copy of the diff or merge tool rows from the client configuration; the view
 * type passed to the constructor decides which. Stored rows are cloned into a list on
 * construction, and AddNewTool, the move methods and RemoveTool edit only that list. GetData
 * writes the list into the ClientConfigData that ClientConfig returns at that moment, as either
 * DiffTools or MergeTools. Every row is built by BuildNewTool for the same view type, which is
 * what lets the final casts succeed.
 */
using System.Collections.Generic;

using Codice.Client.Common;

namespace PlasticGui.PreferencesWindow
{
    public class ToolsDataConfigurator
    {
        private List<ToolData> mTools;
        private ToolsViewType mType;

        public ToolData this[int index] { get { return mTools[index]; } }
        public List<ToolData> Tools { get { return mTools; } }

        public ToolsDataConfigurator(ToolsViewType type)
        {
            mType = type;
            mTools = GetStoredTools();
        }

        public ClientConfigData GetData()
        {
            ClientConfigData clientConfigData =
                ClientConfig.Get().GetClientConfigData();

            if (mType == ToolsViewType.DiffToolsView)
                clientConfigData.DiffTools = GetDiffToolDataFromToolData(mTools);
            else
                clientConfigData.MergeTools = GetMergeToolDataFromToolData(mTools);

            return clientConfigData;
        }

        public void AddNewTool()
        {
            // A new row matches every extension ("*"), treats files as text and carries a single
            // empty command, so Tools[0] exists for ToolDataView.
            ToolData data = BuildNewTool();
            data.FileExtensions = "*";
            data.FileType = Codice.CM.Common.EnumRevisionType.Text;
            data.Tools = new string[] { string.Empty };
            mTools.Add(data);
        }

        public void MoveToolToHead(int index)
        {
            if (IsInvalidIndex(index))
                return;

            // At index 0 the destination is -1, which SwapTools rejects, so the first row stays
            // put. MoveToolToTail likewise does nothing for the last row.
            SwapTools(index, index - 1);
        }

        public void MoveToolToTail(int index)
        {
            if (IsInvalidIndex(index))
                return;

            SwapTools(index, index + 1);
        }

        public void RemoveTool(int index)
        {
            if (IsInvalidIndex(index))
                return;

            mTools.RemoveAt(index);
        }

        List<ToolData> GetStoredTools()
        {
            ClientConfigData clientConfigData =
                ClientConfig.Get().GetClientConfigData();

            ToolData[] toolDataArray = (mType == ToolsViewType.DiffToolsView) ?
                clientConfigData.DiffTools : clientConfigData.MergeTools;

            List<ToolData> toolDataList = new List<ToolData>();

            // A config with no rows for this view gives an empty list rather than null.
            if (toolDataArray == null)
                return toolDataList;

            foreach (ToolData data in toolDataArray)
                toolDataList.Add(CloneToolData(data));

            return toolDataList;
        }

        ToolData CloneToolData(ToolData toolData)
        {
            ToolData result = BuildNewTool();
            result.FileType = toolData.FileType;
            result.FileExtensions = toolData.FileExtensions;

            // Copying Tools into a new array keeps edits to the clone out of the stored row's
            // array. A null Tools stays as BuildNewTool left it.
            if (toolData.Tools != null)
                result.Tools = new List<string>(toolData.Tools).ToArray();

            return result;
        }

        ToolData BuildNewTool()
        {
            if (mType == ToolsViewType.DiffToolsView)
                return new DiffToolData();

            return new MergeToolData();
        }

        void SwapTools(int source, int destination)
        {
            if (IsInvalidIndex(source) || IsInvalidIndex(destination))
                return;

            ToolData dest = mTools[destination];
            mTools[destination] = mTools[source];
            mTools[source] = dest;
        }

        bool IsInvalidIndex(int index)
        {
            // The valid range is 0 to Count - 1; for example, with 3 rows both 3 and -1 are
            // invalid.
            return index < 0 || !(index < mTools.Count);
        }

        DiffToolData[] GetDiffToolDataFromToolData(List<ToolData> tools)
        {
            List<DiffToolData> diffTools = new List<DiffToolData>();

            foreach (ToolData data in tools)
                diffTools.Add((DiffToolData)data);

            return diffTools.ToArray();
        }

        MergeToolData[] GetMergeToolDataFromToolData(List<ToolData> tools)
        {
            List<MergeToolData> mergeTools = new List<MergeToolData>();

            foreach (ToolData data in tools)
                mergeTools.Add((MergeToolData)data);

            return mergeTools.ToArray();
        }
    }
}
