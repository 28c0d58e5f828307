// Stand-in for the product's text diff library (Codice.CM.Client.Differences): the options of moved-text detection, from mergetool.conf ("movedetection", true by default;
// "movedetectionerrorrate", the share of lines that may differ, 0.2 by default; "movedetectionminlines", 3 by default).
using Codice.Utils;

namespace Codice.CM.Client.Differences
{
    public class MovedDetectionOptionsInfo
    {
        public bool AllowMoveDetection = true;
        public double ErrorRateAllowed = 0.2;
        public int MinimunLinesNumber = 3;

        public static MovedDetectionOptionsInfo LoadConfig()
        {
            MovedDetectionOptionsInfo result = new MovedDetectionOptionsInfo();

            bool allow;
            if (bool.TryParse(ConfigurationManager.GetEntry(CONFIG_FILE, "movedetection"), out allow))
                result.AllowMoveDetection = allow;

            double errorRate;
            if (double.TryParse(ConfigurationManager.GetEntry(CONFIG_FILE, "movedetectionerrorrate"),
                    System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out errorRate))
                result.ErrorRateAllowed = errorRate;

            result.MinimunLinesNumber = (int)ConfigurationManager.GetLong(
                CONFIG_FILE, "movedetectionminlines", result.MinimunLinesNumber);
            return result;
        }

        const string CONFIG_FILE = "mergetool.conf";
    }
}
