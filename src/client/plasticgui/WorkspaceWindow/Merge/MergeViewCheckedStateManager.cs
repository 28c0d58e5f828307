/*
 * Remembers the checkbox state of merge-view rows across refreshes, keyed by path plus category.
 * Unknown rows read as checked and are stored on first read.
 */
using System.Collections.Generic;
using Codice.CM.Common.Merge;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeViewCheckedStateManager
    {
        public bool GetCheckedValue(MergeChangeInfo change)
        {
            string key = GetKey(change);

            bool checkedValue;
            if (mChanges.TryGetValue(key, out checkedValue))
            {
                return checkedValue;
            }
            else
            {
                bool newCheckedValue = true;
                mChanges.Add(key, newCheckedValue);
                return newCheckedValue;
            }
        }

        /// <summary>
        /// Returns whether anything changed: false only when the key exists with the same value; a
        /// new key or a differing value is stored and returns true.
        /// </summary>
        public bool Update(MergeChangeInfo change, bool checkedValue)
        {
            string key = GetKey(change);

            bool storedValue;
            if (mChanges.TryGetValue(key, out storedValue) &&
                storedValue == checkedValue)
            {
                return false;
            }

            mChanges[key] = checkedValue;
            return true;
        }

        static string GetKey(MergeChangeInfo change)
        {
            // The category's integer value is part of the key, so the same path in two categories
            // keeps separate states, e.g. "/a.cs:1" and "/a.cs:2".
            return change.GetPathString() + ":" + ((int)change.CategoryType).ToString();
        }

        Dictionary<string,bool> mChanges = new Dictionary<string, bool>();
    }
}
