namespace XDiffGui
{
    public static class DiffCalculator
    {
    }
}
