/*
 * Formats a count against a total as 'count/total (percent%)', so 3 of 4 gives '3/4 (75%)'.
 */
using System;

namespace Codice.CM.SemanticMerge
{
    internal static class StatsFormatter
    {
        internal static string GetCount(
            long count,
            long totalCount)
        {
            return string.Format(
                "{0}/{1} ({2})",
                count,
                totalCount,
                GetPercentage(count, totalCount));
        }

        internal static string GetPercentage(
            long count,
            long totalCount)
        {
            return string.Format(
                PERCENTAGE_FORMAT,
                DoGetPercentage(count, totalCount));
        }

        static string DoGetPercentage(long count, long totalCount)
        {
            // A zero count or zero total gives '0', which also avoids dividing by zero.
            if (count == 0 || totalCount == 0)
                return ZERO;

            if (count == totalCount)
                return HUNDRED;

            // Rounded to two decimals, so results from 0.001 up to about 0.005 print '0' (1 of
            // 50,000 is 0.002). Non-zero results below 0.001 print '< 0,001', and any result that
            // rounds to 100 without being exact prints '≈100', as 99,999 of 100,000 does. The
            // number is formatted with the current culture.
            double result = count * 100d / totalCount;

            if (result != 0 && result < MIN_PERCENTAGE_THRESHOLD)
                return ZERO_COMA_ZERO_ZERO_ONE;

            var roundedResult = Math.Round(result, 2);

            if (roundedResult == 100)
                return APROX_HUNDRED;

            return roundedResult.ToString();
        }

        const string PERCENTAGE_FORMAT = "{0}%";

        const string ZERO = "0";
        const string HUNDRED = "100";
        const string APROX_HUNDRED = "≈100";

        const string ZERO_COMA_ZERO_ZERO_ONE = "< 0,001";

        const double MIN_PERCENTAGE_THRESHOLD = 0.001;
    }
}
