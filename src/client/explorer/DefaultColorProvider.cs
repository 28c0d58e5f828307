/*
 * Hands out colors from a fixed five-entry palette in turn, going back to the first after the
 * fifth; the index is static, so all callers share one cycle.
 */
namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public class DefaultColorProvider
    {
        public static CodiceApp.ColorRGB GetDefaultColor()
        {
            CodiceApp.ColorRGB result = mDefaultColors[index++];

            if (index >= mDefaultColors.Length)
                index = 0;

            return result;
        }

        static CodiceApp.ColorRGB GetColorFromRGB(
            int r, int g, int b)
        {
            // Scales each 0–255 channel to a 0–1 float at full alpha, e.g. 128 becomes about
            // 0.502.
            return new CodiceApp.ColorRGB((float)r / 255f, (float)g / 255f, (float)b / 255f, 1f);
        }

        static int index = 0;

        static readonly CodiceApp.ColorRGB[] mDefaultColors = new CodiceApp.ColorRGB[]
        {
            GetColorFromRGB(255,128,0),//orange
            GetColorFromRGB(192,50,79),//red
            GetColorFromRGB(182,50,192),//purple
            GetColorFromRGB(52,95,188), //blue
            GetColorFromRGB(162,245,5) //green
        };
    }
}
