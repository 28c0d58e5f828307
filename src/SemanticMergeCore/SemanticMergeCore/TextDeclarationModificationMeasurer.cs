/*
 * Measures declaration changes by diffing the word lists of each declaration's text with the
 * identifier removed. Equal ids return zero straight away. Each declaration's word list is built
 * once and cached by id in the inherited dictionary.
 */
namespace Codice.CM.SemanticMerge
{
    internal class TextDeclarationModificationMeasurer : DeclarationModificationMeasurer
    {
        internal override double GetChangesPerUnit(
            Codice.Tree.Declaration baseDeclaration, 
            Codice.Tree.Declaration declaration,
            double maxAllowedChangesPerUnit)
        {
            // Equal ids return 0 without diffing. ManualMatchesSearcher gives manually matched
            // destinations the source's id, so those pairs take this path.
            if (baseDeclaration.Id == declaration.Id)
                return 0;

            return GetBodyChangesWeight(
                baseDeclaration, declaration, maxAllowedChangesPerUnit);
        }

        double GetBodyChangesWeight(
            Codice.Tree.Declaration baseDeclaration,
            Codice.Tree.Declaration declaration,
            double maxAllowedChangesPerUnit)
        {
            // the identifier is left out to avoid influencing the body diff
            BodyDiffComparableProxy baseComparer = GetDeclarationComparableBody(baseDeclaration);
            BodyDiffComparableProxy declarationComparer = GetDeclarationComparableBody(declaration);

            double chunkAndWordsPerUnit = GetChangesPerUnit(
                baseComparer, declarationComparer, maxAllowedChangesPerUnit);

            return chunkAndWordsPerUnit;
        }

        BodyDiffComparableProxy GetDeclarationComparableBody(
            Codice.Tree.Declaration declaration)
        {
            BodyDiffComparableProxy result;

            // The first text seen for an id is kept. Later calls with that id reuse it, even if
            // the declaration's text has changed since then.
            if (!mDeclarations.TryGetValue(
                    declaration.Id, out result))
            {
                result = new BodyDiffComparableProxy(
                    declaration.GetTextWithoutIdentifier());

                mDeclarations.Add(declaration.Id, result);
            }

            return result;
        }
    }
}
