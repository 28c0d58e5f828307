/*
 * Process-wide lazily created counter whose GeId returns 0 first and then ascending values until
 * Reset.
 */
namespace Codice.Tree
{
    public class Sequencer
    {
        long mId = -1;

        static Sequencer mInstance;

        public static Sequencer Get()
        {
            if (mInstance == null)
                mInstance = new Sequencer();

            return mInstance;
        }

        public long GeId() { return ++mId; }
        public void Reset() { mId = -1; }
    }
}
