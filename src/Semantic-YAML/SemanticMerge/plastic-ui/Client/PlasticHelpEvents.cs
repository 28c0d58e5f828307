/*
 * Holds one process-wide help-events object behind a lock. Initialize loads it from the file path
 * and returns the saver built on it. Get returns the held object, or creates an empty one the
 * first time if Initialize has not run.
 */
using log4net;

using PlasticGui.Help;

namespace Codice.CM.Client.Gui
{
    public static class PlasticHelpEvents
    {
        public static SaveGuiHelpEvents Initialize()
        {
            string pathToFile = SaveGuiHelpEvents.GetPlasticFilePath();
            // The file is read before the lock is taken, so only the assignment and the saver
            // creation are serialized.
            GuiHelpEvents events = GuiHelpEvents.InitFromFile(pathToFile);

            lock(mLock)
            {
                mEvents = events;
                return SaveGuiHelpEvents.Init(pathToFile, events);
            }
        }

        public static GuiHelpEvents Get()
        {
            lock(mLock)
            {
                if (mEvents == null)
                    mEvents = GuiHelpEvents.BuildEmpty();

                return mEvents;
            }
        }

        static GuiHelpEvents mEvents;
        static object mLock = new object();
    }
}
