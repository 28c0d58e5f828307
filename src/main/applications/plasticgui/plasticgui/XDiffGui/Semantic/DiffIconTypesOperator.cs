/*
 * True when the two flag values share at least one set bit.
 */
namespace XDiffGui.Semantic
{
    public class DiffIconTypesOperator
    {
        public static bool ContainsAny(DiffIconType types, DiffIconType matchTo)
        {
            return (types & matchTo) != 0;
        }
    }
}
