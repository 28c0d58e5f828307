/*
 * Element exposing its return type as a read-only string.
 */
namespace Codice.Tree
{
    public interface IReturnableType
    {
        string ReturnType { get; }
    }
}
