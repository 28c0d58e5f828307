/*
 * Saves a GuiHelpEvents object to a file every five seconds on a System.Timers.Timer, and once
 * more on Stop. Init builds the saver and starts its timer; Stop halts the timer, detaches the
 * handler and does a final save. Save failures are logged, not thrown, so one failed write does
 * not stop later ticks.
 */
using System;
using System.Timers;

using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.Help
{
    public class SaveGuiHelpEvents
    {
        public static SaveGuiHelpEvents Init(string file, GuiHelpEvents events)
        {
            SaveGuiHelpEvents result = new SaveGuiHelpEvents(file, events);
            result.mTimer.Start();
            return result;
        }

        /// <summary>
        /// Plastic and Gluon each keep their own events file in the events subfolder of the user
        /// config folder.
        /// </summary>
        public static string GetPlasticFilePath()
        {
            return GetFilePath(PLASTIC_FILE_NAME);
        }

        public static string GetGluonFilePath()
        {
            return GetFilePath(GLUON_FILE_NAME);
        }

        /// <summary>
        /// The final save writes any changes made since the last tick.
        /// </summary>
        public void Stop()
        {
            mTimer.Stop();
            mTimer.Elapsed -= Timer_Tick;

            SaveEvents(mFile, mEvents, DateTime.Now);
        }

        SaveGuiHelpEvents(string file, GuiHelpEvents events)
        {
            mFile = file;
            mEvents = events;
            mTimer = new Timer();
            mTimer.Interval = DELAY_MS;
            mTimer.Elapsed += Timer_Tick;
            mTimer.Start();
        }

        /// <summary>
        /// With no SynchronizingObject set, Elapsed is raised on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        private void Timer_Tick(object sender, ElapsedEventArgs e)
        {
            SaveEvents(mFile, mEvents, DateTime.Now);
        }

        static void SaveEvents(string file, GuiHelpEvents events, DateTime now)
        {
            try
            {
                GuiHelpEvents.SaveToFile(file, events, DateTime.Now);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Cannot save GuiHelpEvents to disk: {0}", ex.Message);
                mLog.Debug(ex.StackTrace);
            }
        }

        static string GetFilePath(string fileName)
        {
            return UserConfigFolder.GetSubFolderFile(EVENTS_FOLDER_NAME, fileName);
        }

        const string PLASTIC_FILE_NAME = "plastic-guihelp.conf";
        const string GLUON_FILE_NAME = "gluon-guihelp.conf";
        const string EVENTS_FOLDER_NAME = "events";
        /// <summary>
        /// The timer interval in milliseconds: five seconds between saves.
        /// </summary>
        const double DELAY_MS = 5000;

        static ILog mLog = LogManager.GetLogger("SaveGuiHelpEvents");

        GuiHelpEvents mEvents;
        Timer mTimer;
        string mFile;
    }
}
