/*
 * Keeps each incoming change's check state in a dictionary keyed by path plus numeric category, so
 * any change object with the same path and category shares one state.
 */
using System.Collections.Generic;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public class CheckedStateManager
    {
        internal bool GetCheckedValue(IncomingChangeInfo change)
        {
            string key = GetKey(change);

            bool isChecked;
            if (mChanges.TryGetValue(key, out isChecked))
                return isChecked;

            // A change not seen before starts checked, and that default is stored so later reads
            // return the same value.
            bool defaultValue = true;
            mChanges.Add(key, defaultValue);
            return defaultValue;
        }

        internal bool Update(IncomingChangeInfo change, bool checkedValue)
        {
            string key = GetKey(change);

            bool isChecked;
            // Returns false only when a stored value already equals checkedValue. An unseen key is
            // stored and reported as a change.
            if (mChanges.TryGetValue(key, out isChecked) && isChecked == checkedValue)
                return false;

            mChanges[key] = checkedValue;

            return true;
        }

        static string GetKey(IncomingChangeInfo change)
        {
            return change.GetPathString() + ":" + ((int)change.CategoryType).ToString();
        }

        Dictionary<string, bool> mChanges = new Dictionary<string, bool>();
    }
}
