/*
 * Fetches an item's revision history on a thread-pool thread and hands each result over once.
 * StartHistory queues the fetch, CalculateData stores the result keyed by descriptor, and
 * GetGeneratedHistory takes it out. The dictionary also serves as the lock for both the results
 * and the error flag.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Client.Common.Threading;

using PlasticGui.WorkspaceWindow.History;

namespace GluonGui.WorkspaceWindow.Views.Details.History
{
    public class HistoryRetriever
    {
        public HistoryRetriever(string wkPath)
        {
            mWkPath = wkPath;
        }

        public void StartHistory(HistoryDescriptor descriptor)
        {
            PlasticThreadPool.Run(CalculateData, descriptor);
        }

        /// <summary>
        /// Returns null until the worker has stored a result. A miss clears all stored histories,
        /// dropping results for other descriptors. A hit removes the entry, so a second call for
        /// the same descriptor returns null.
        /// </summary>
        public HistoryRevisionList GetGeneratedHistory(HistoryDescriptor descriptor)
        {
            if (descriptor == null)
                return null;

            lock (mGeneratedHistories)
            {
                HistoryRevisionList itemHistory = null;
                mGeneratedHistories.TryGetValue(descriptor, out itemHistory);

                if (itemHistory == null)
                {
                    mGeneratedHistories.Clear();
                    return null;
                }

                mGeneratedHistories.Remove(descriptor);
                return itemHistory;
            }
        }

        public bool Error
        {
            get
            {
                lock (mGeneratedHistories)
                {
                    return mbError;
                }
            }
            private set
            {
                lock (mGeneratedHistories)
                {
                    mbError = value;
                }
            }
        }

        void CalculateData(object state)
        {
            // Reset at the start of every fetch, so the flag reflects the latest run; concurrent
            // runs share it.
            Error = false;

            try
            {
                // A state that is not a descriptor throws here and is handled by the catch below
                // like any other failure.
                HistoryDescriptor descriptor = (HistoryDescriptor)state;
                List<RepObjectInfo> itemHistoryInfo =
                    PlasticGui.Plastic.API.GetHistory(descriptor.RepSpec, descriptor.ItemId);

                lock (mGeneratedHistories)
                {
                    // The indexer replaces any earlier result for an equal descriptor.
                    mGeneratedHistories[descriptor] = new HistoryRevisionList(
                        mWkPath, descriptor.RepSpec, itemHistoryInfo);
                }
            }
            catch (Exception ex)
            {
                // Nothing is stored on failure, so GetGeneratedHistory keeps returning null and
                // Error reports the failure.
                Error = true;
                mLog.ErrorFormat("ERROR MESSAGE: {0}", ex.Message);
                mLog.ErrorFormat("ERROR STACK TRACE: {0}", ex.StackTrace);
            }
        }

        bool mbError = false;

        Dictionary<HistoryDescriptor, HistoryRevisionList> mGeneratedHistories =
            new Dictionary<HistoryDescriptor, HistoryRevisionList>();

        readonly string mWkPath;

        static readonly ILog mLog = LogManager.GetLogger("HistoryRetriever");
    }
}
