/*
 * Holds one value whose reads and writes each take a private lock.
 */
namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class ThreadSafeValue<T>
    {
        public T Value
        {
            get { lock(mSyncLock) { return mResult; } }
            set { lock(mSyncLock) { mResult = value; } }
        }

        T mResult;
        object mSyncLock = new object();
    }
}
