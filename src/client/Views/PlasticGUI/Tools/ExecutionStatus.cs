/*
 * Tracks one periodic background check: whether it is running, how long its last run took in
 * Environment.TickCount milliseconds, and when it last failed. TrySetRunning and SetAsCompleted
 * bracket each run, and IsAutoUpdateAllowed throttles new runs using the measured duration. A
 * recorded exception time disables checks for MaxSecondsToDisableByException seconds.
 */
using System;

namespace PlasticGui.WorkspaceWindow
{
  public class ExecutionStatus
  {
    public bool IsRunning { get { return mIsRunning; } }
    public int MaxSecondsToDisableByException
    {
      get { return mMaxSecondsToDisableByException; }
    }

    public ExecutionStatus(int maxSecondsToDisableByException)
    {
      mMaxSecondsToDisableByException = maxSecondsToDisableByException;
      mIsCompleted = true;
      mStartTicks = mEndTicks = Environment.TickCount;
    }

    /// <summary>
    /// Returns false while a run is in progress, so a second run cannot start until SetAsCompleted
    /// is called.
    /// </summary>
    public bool TrySetRunning()
    {
      if (mIsRunning)
        return false;

      mIsRunning = true;
      mIsCompleted = false;
      mStartTicks = mEndTicks = Environment.TickCount;
      return true;
    }

    /// <summary>
    /// Refuses while running (duration -1), within mAutoUpdateMaxWaitTime ms of the last end, and
    /// until more than twice the last duration has passed. For example, after an 800 ms run, 1500
    /// ms later is refused (1500 &lt; 1600) and 1700 ms later is allowed.
    /// </summary>
    public bool IsAutoUpdateAllowed()
    {
      int totalTicksToComplete = GetTotalTicksToComplete();

      if (totalTicksToComplete == -1)
        return false;

      int ticksFromLastUpdate = Environment.TickCount - GetEndTicks();

      if (ticksFromLastUpdate < mAutoUpdateMaxWaitTime)
        return false;

      return ticksFromLastUpdate > 2 * totalTicksToComplete;
    }

    public void SetAsCompleted()
    {
      mIsRunning = false;
      mIsCompleted = true;
      mEndTicks = Environment.TickCount;
    }

    public void DisabledBecauseExceptionHappened()
    {
      mLastExceptionDateTime = DateTime.Now;
    }

    public bool IsDisabledBecauseExceptionHappened(DateTime now)
    {
      return (now - mLastExceptionDateTime).TotalSeconds < mMaxSecondsToDisableByException;
    }

    public void SetAutoUpdateMaxWaitTimeForTesting(int autoUpdateMaxWaitTime)
    {
      mAutoUpdateMaxWaitTime = autoUpdateMaxWaitTime;
    }

    int GetTotalTicksToComplete()
    {
      return mIsCompleted ? mEndTicks - mStartTicks : -1;
    }

    int GetEndTicks()
    {
      return mEndTicks;
    }

    int mMaxSecondsToDisableByException;
    int mStartTicks;
    int mEndTicks;
    bool mIsCompleted;
    bool mIsRunning;

    DateTime mLastExceptionDateTime = DateTime.MinValue;
    int mAutoUpdateMaxWaitTime = 1000;
  }
}
