using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class ContainerDeclarationExtension
    {
        public static int GetEndStartLine(this ContainerDeclaration declaration)
        {
            int linesEndText = TextComparer.GetLines(declaration.EndText, CompareOptions.None).Count - 1;

            return declaration.LocationSpan.EndLine - linesEndText;
        }
    }
}
