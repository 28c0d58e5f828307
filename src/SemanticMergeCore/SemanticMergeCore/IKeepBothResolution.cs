/*
 * One-method contract, KeepBoth, taking no arguments and returning nothing.
 */
namespace Codice.CM.SemanticMerge
{
    public interface IKeepBothResolution
    {
        void KeepBoth();
    }
}
