/*
 * Whether a parent lookup also includes the declaration itself.
 */
namespace Codice.CM.SemanticMerge
{
    public enum GetParentDeclarationMode
    {
        IncludeOnlyParents,
        IncludeParentsAndDeclaration
    }
}
