/*
 * Plain pair of a file extension and a ComparisonMethodTypes value.
 */
using Codice.CM.Client.Differences;

namespace XDiffGui.Semantic
{
    public class DiffIconsData
    {
        public string Extension;
        public ComparisonMethodTypes ComparisonMethod;
    }
}
