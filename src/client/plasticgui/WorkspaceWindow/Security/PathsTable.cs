/*
 * Keeps an in-memory table of secured path entries grouped by their path string. Alongside the
 * table it records the pending additions, branch-id edits and removals made through it. The
 * constructor fills the table from an initial list. AddPath, EditPath and RemovePath each change
 * the table and append to the pending collections, which callers read back through the three
 * properties. The lists from GetSecuredPaths and the keys from GetPaths are the live internal
 * objects, so later changes show through them.
 */
using System.Collections.Generic;

using Codice.CM.Common;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class PathsTable
    {
        /// <summary>
        /// Each property returns the internal collection itself, so callers see any later change.
        /// </summary>
        public List<SecuredPathInfo> SecuredPathsToAdd { get { return mSecuredPathsToAdd; } }
        public Dictionary<SecuredPathInfo, long[]> SecuredPathsToEdit { get { return mSecuredPathsToEdit; } }
        public List<SecuredPathInfo> SecuredPathsToRemove { get { return mSecuredPathsToRemove; } }

        public PathsTable(IList<SecuredPathInfo> securedPaths)
        {
            mSecuredPaths = new Dictionary<string, List<SecuredPathInfo>>();
            InitializeSecuredPaths(securedPaths);
        }

        /// <summary>
        /// Queues the entry as pending and also files it under its path, creating the path's list
        /// when the path is new.
        /// </summary>
        public void AddPath(SecuredPathInfo securedPath)
        {
            mSecuredPathsToAdd.Add(securedPath);
            AddSecuredPath(securedPath);
        }

        public void EditPath(SecuredPathInfo securedPath, long[] brIds)
        {
            // The clone is taken before BrIds is reassigned, so the key keeps the old branch ids
            // while the value holds the new ones. The original object, already in the table, is
            // then updated in place.
            mSecuredPathsToEdit[CloneSecuredPath(securedPath)] = brIds;
            securedPath.BrIds = brIds;
        }

        public void RemovePath(SecuredPathInfo securedPath)
        {
            mSecuredPathsToRemove.Add(securedPath);

            // The path must already be in the table, since GetSecuredPaths returns null otherwise.
            // List.Remove drops only the first matching entry and leaves the path key in place
            // even when the list becomes empty.
            List<SecuredPathInfo> securedPaths = GetSecuredPaths(securedPath.Path);
            securedPaths.Remove(securedPath);
        }

        public void RemovePath(string path)
        {
            // Queues every entry filed under the path, then swaps in an empty list rather than
            // deleting the key, so GetPaths still returns this path. The path must exist, because
            // an unknown path yields null here.
            IList<SecuredPathInfo> securedPaths = GetSecuredPaths(path);
            mSecuredPathsToRemove.AddRange(securedPaths);
            mSecuredPaths[path] = new List<SecuredPathInfo>();

        }

        public ICollection<string> GetPaths()
        {
            // A live view of the dictionary keys, including paths whose lists were emptied by
            // removals.
            return mSecuredPaths.Keys;
        }

        public List<SecuredPathInfo> GetSecuredPaths(string pathName)
        {
            List<SecuredPathInfo> securedPaths;
            // An unknown path gives null, not an empty list.
            if (!mSecuredPaths.TryGetValue(pathName, out securedPaths))
                return null;

            return securedPaths;            
        }

        void InitializeSecuredPaths(IList<SecuredPathInfo> securedPaths)
        {
            // A null or empty initial list leaves the table empty.
            if (securedPaths == null || securedPaths.Count == 0)
                return;

            foreach (SecuredPathInfo securedPath in securedPaths)
            {
                AddSecuredPath(securedPath);
            }
        }

        void AddSecuredPath(SecuredPathInfo securedPath)
        {
            if (securedPath == null)
                return;

            List<SecuredPathInfo> securedPaths;
            // Entries sharing a path string go into one list in arrival order.
            if (!mSecuredPaths.TryGetValue(securedPath.Path, out securedPaths))
            {
                AddNewSecuredPath(securedPath);
                return;
            }

            securedPaths.Add(securedPath);
        }
        
        void AddNewSecuredPath(SecuredPathInfo securedPath)
        {
            List<SecuredPathInfo> securedPaths = new List<SecuredPathInfo>();
            securedPaths.Add(securedPath);
            // Only reached when the key is absent, so Dictionary.Add cannot hit a duplicate key.
            mSecuredPaths.Add(securedPath.Path, securedPaths);
        }

        SecuredPathInfo CloneSecuredPath(SecuredPathInfo securedPath)
        {
            if (securedPath == null)
                return null;

            // Shallow copy: the BrIds array is shared with the source, not copied.
            SecuredPathInfo result = new SecuredPathInfo();

            result.BrIds = securedPath.BrIds;
            result.Comment = securedPath.Comment;
            result.FIdAcl = securedPath.FIdAcl;
            result.GUID = securedPath.GUID;
            result.Id = securedPath.Id;
            result.Owner = securedPath.Owner;
            result.Path = securedPath.Path;
            result.RepId = securedPath.RepId;
            result.Tag = securedPath.Tag;
            result.UtcTimeStamp = securedPath.UtcTimeStamp;
            
            return result;
        }

        List<SecuredPathInfo> mSecuredPathsToAdd = new List<SecuredPathInfo>();
        Dictionary<SecuredPathInfo, long[]> mSecuredPathsToEdit = new Dictionary<SecuredPathInfo, long[]>();
        List<SecuredPathInfo> mSecuredPathsToRemove = new List<SecuredPathInfo>();

        Dictionary<string, List<SecuredPathInfo>> mSecuredPaths;
    }
}
