namespace XDiffGui.Semantic
{
    public static class SemanticDiffInfoCalculator
    {
    }
}
