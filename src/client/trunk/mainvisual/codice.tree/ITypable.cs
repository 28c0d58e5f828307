/*
 * Element exposing its type as a read-only string.
 */
namespace Codice.Tree
{
    public interface ITypable
    {
        string Type { get; }
    }
}
