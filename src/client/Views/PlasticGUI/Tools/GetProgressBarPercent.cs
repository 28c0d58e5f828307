namespace PlasticGui.WorkspaceWindow
{
  public static class GetProgressBarPercent
  {
    /// <summary>
    /// Clamped to 1..100 so the bar never shows empty; 5 of 1000 gives 0, which is reported as 1.
    /// </summary>
    public static int ForTransfer(long transferred, long totalSize)
    {
      //totalSize == 0 goes from chunk 1 (transfered 0) to chunk 2 (transfered 32kb)
      if (totalSize == 0)
        return 1;

      // Multiplies in long before dividing, so large transfers keep their precision.
      int result = (int)(transferred * 100 / totalSize);

      if (result < 1)
        return 1;

      if (result > 100)
        return 100;

      return result;
    }
  }
}
