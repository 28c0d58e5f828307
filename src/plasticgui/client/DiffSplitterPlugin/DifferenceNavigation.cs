namespace XDiffGui
{
    public class DifferenceNavigation
    {
        public int CurrentDifference { get; set; }
        public int DifferencesCount { get; set; }

        // After the current difference went away, the next move in that direction stays on the
        // difference that took its place.
        public void NextDifferenceSkipOnce()
        {
            mbSkipNext = true;
        }

        public void PreviousDifferenceSkipOnce()
        {
            mbSkipPrevious = true;
        }

        public void ResetSkipOnce()
        {
            mbSkipNext = false;
            mbSkipPrevious = false;
        }

        bool mbSkipNext;
        bool mbSkipPrevious;
    }
}
