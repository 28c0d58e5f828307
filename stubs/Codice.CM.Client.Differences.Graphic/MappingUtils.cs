// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): helpers over the virtual lines of a pane (see VirtualLinesMapping).
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public static class MappingUtils
    {
        // Adds count file lines after lastLine; returns the new last line.
        public static int AddLinesToMapping(List<int> mapping, int lastLine, int count)
        {
            for (int i = 0; i < count; i++)
                mapping.Add(++lastLine);
            return lastLine;
        }

        public static void AddVirtualLinesToMapping(List<int> mapping, int count)
        {
            for (int i = 0; i < count; i++)
                mapping.Add(0);
        }

        // The file line shown at a virtual line; for a blank line, the line after the last file
        // line shown before it.
        public static int FindNearestLine(List<int> mapping, int virtualLine)
        {
            if (virtualLine >= mapping.Count)
                virtualLine = mapping.Count - 1;

            for (int i = virtualLine; i >= 0; i--)
            {
                if (mapping[i] > 0)
                    return i == virtualLine ? mapping[i] : mapping[i] + 1;
            }
            return 1;
        }
    }
}
