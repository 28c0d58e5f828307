// Stand-in for the product's text diff library (Codice.CM.Client.Differences): a sequence to diff.
namespace Codice.CM.Client.Differences
{
    public interface IDiffComparable
    {
        int NumElements { get; }
        object GetElement(int index);
        bool Equals(IDiffComparable other);
    }
}
