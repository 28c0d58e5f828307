using System.Collections.Generic;

namespace XDiffGui
{
    public class VirtualMappingIndex
    {
        public VirtualMappingIndex(List<int> mapping)
        {
            for (int i = 0; i < mapping.Count; i++)
            {
                if (mapping[i] > 0 && !mIndexByLine.ContainsKey(mapping[i]))
                    mIndexByLine.Add(mapping[i], i);
            }
        }

        // The virtual line showing a line of the file, -1 when it is not shown.
        public int GetLineIndex(int line)
        {
            int result;
            return mIndexByLine.TryGetValue(line, out result) ? result : -1;
        }

        readonly Dictionary<int, int> mIndexByLine = new Dictionary<int, int>();
    }
}
