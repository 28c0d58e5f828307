/*
 * Remembers, per server name and ignoring case, when a server was found unavailable, and reports
 * it unavailable for one minute after that. Every method takes the same lock, so calls from
 * several threads do not interleave on the dictionary.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow
{
    internal class UnavailableServerCache
    {
        internal void ClearCache()
        {
            lock (mLock)
            {
                mUnavailableSince.Clear();
            }
        }

        internal bool IsUnavailable(RepositorySpec repSpec)
        {
            lock (mLock)
            {
                DateTime since;
                if (!mUnavailableSince.TryGetValue(repSpec.Server, out since))
                    return false;

                // Added 30 seconds ago gives true; 61 seconds ago falls through to removal and
                // gives false.
                if (DateTime.UtcNow - since < RETRY_INTERVAL)
                    return true;

                // Expired entries are removed on read, so a server counts as unavailable again
                // only after another Add.
                mUnavailableSince.Remove(repSpec.Server);
                return false;
            }
        }

        internal void Add(RepositorySpec repSpec)
        {
            lock (mLock)
            {
                // Overwrites any earlier time, restarting the one-minute interval.
                mUnavailableSince[repSpec.Server] = DateTime.UtcNow;
            }
        }

        readonly Dictionary<string, DateTime> mUnavailableSince =
            new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        readonly object mLock = new object();

        static readonly TimeSpan RETRY_INTERVAL = TimeSpan.FromMinutes(1);
    }
}
