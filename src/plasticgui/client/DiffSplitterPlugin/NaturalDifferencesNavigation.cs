/*
 * Keeps the current difference index correct in navigation. SetupNavigationAfterDiffAction shifts
 * the current index when an action hits a difference at or before the current one.
 * UpdateCurrentDifference sets the current difference from the caret line in the right text box.
 */
using Codice.CM.Client.Differences.Graphic;

using XDiffGui.Semantic;

namespace XDiffGui
{
    public static class NaturalDifferencesNavigation
    {
        public static void SetupNavigationAfterDiffAction(
            DifferenceNavigation navigation,
            IDifferencesNavigator navigator,
            int differenceIndex)
        {
            // An action on a difference after the current one leaves the current index as it is.
            if (differenceIndex > navigation.CurrentDifference)
                return;

            // A difference at or before the current one shifts the current index down by one; for
            // example, current 3 and action on 1 gives 2.
            int newCurrentDifference = navigation.CurrentDifference - 1;

            if (differenceIndex == navigation.CurrentDifference)
            {
                // When the current difference was the first one (0) and differences still remain,
                // the index stays at 0 and the next forward move is skipped once. When none
                // remain, -1 is passed on.
                if (newCurrentDifference < 0)
                {
                    if (navigation.DifferencesCount > 0)
                    {
                        newCurrentDifference = 0;
                        navigation.NextDifferenceSkipOnce();
                    }
                }
                else
                {
                    // Otherwise the index moves back one, and the next backward move is skipped
                    // once.
                    navigation.PreviousDifferenceSkipOnce();
                }
            }

            navigator.SetCurrentDifference(newCurrentDifference);
        }

        public static void UpdateCurrentDifference(
            DifferenceNavigation navigation,
            IDifferencesNavigator navigator,
            DiffDrawingInfo diffDrawingInfo,
            bool bValidCaretPosition,
            int lastRightTextBoxCaretLine)
        {
            // Without a valid caret position, the stored current difference is applied again
            // unchanged.
            if (!bValidCaretPosition)
            {
                navigator.SetCurrentDifference(navigation.CurrentDifference);
                return;
            }

            // A caret-driven update clears any pending skip set by SetupNavigationAfterDiffAction.
            navigation.ResetSkipOnce();

            navigator.SetCurrentDifference(DifferenceOfRealLineProvider.GetDifference(
                lastRightTextBoxCaretLine, diffDrawingInfo.DiffRegions.Right));
        }
    }
}
