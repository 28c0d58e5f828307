/*
 * Keeps a list of expanded tree paths, with every access guarded by a lock on the list itself.
 * GetExpandedPaths returns a copy so callers can iterate it without holding the lock.
 */
using System.Collections.Generic;

namespace PlasticGui
{
    public class ExpandedPathsCache
    {
        readonly List<string> mExpandedPathsCache = new List<string>();

        public void Fill(List<string> paths)
        {
            // Null or empty input is ignored. Entries are appended without the duplicate check
            // that AddExpandedPath performs.
            if (paths == null || paths.Count == 0)
                return;

            lock (mExpandedPathsCache)
            {
                foreach (string path in paths)
                    mExpandedPathsCache.Add(path);
            }
        }

        public List<string> GetExpandedPaths()
        {
            lock (mExpandedPathsCache)
            {
                return new List<string>(mExpandedPathsCache);
            }
        }

        public void AddExpandedPath(string path)
        {
            lock (mExpandedPathsCache)
            {
                if (mExpandedPathsCache.Contains(path))
                    return;

                mExpandedPathsCache.Add(path);
            }
        }

        public void RemoveExpandedPath(string path)
        {
            lock (mExpandedPathsCache)
            {
                // Iterates backward so that RemoveAt doesn't shift entries not yet visited. Any
                // path that starts with the given text is removed, including its descendants.
                for (int i = mExpandedPathsCache.Count - 1; i >= 0; i--)
                {
                    if (mExpandedPathsCache[i].StartsWith(path))
                        mExpandedPathsCache.RemoveAt(i);
                }
            }
        }

        public void Clear()
        {
            lock (mExpandedPathsCache)
            {
                mExpandedPathsCache.Clear();
            }
        }
    }
}
