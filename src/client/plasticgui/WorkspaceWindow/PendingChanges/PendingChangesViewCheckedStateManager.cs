/*
 * Remembers, per pending change, whether it is checked, keyed by its path and change types; a
 * change not seen before is recorded and reported as checked.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class PendingChangesViewCheckedStateManager
    {
        public bool GetCheckedValue(ChangeInfo change)
        {
            string key = GetKey(change);

            bool checkedValue;
            if (mChanges.TryGetValue(key, out checkedValue))
                return checkedValue;

            mChanges.Add(key, true);
            return true;
        }

        public bool Update(ChangeInfo change, bool checkedValue)
        {
            string key = GetKey(change);

            bool storedValue;
            // False means nothing changed, because the key already held this value.
            if (mChanges.TryGetValue(key, out storedValue) &&
                storedValue == checkedValue)
                return false;

            mChanges[key] = checkedValue;
            return true;
        }

        static string GetKey(ChangeInfo change)
        {
            // The same path with different change types gives a different key, and so its own
            // checked state.
            return change.Path + ":" + ((int)change.ChangeTypes).ToString();
        }

        readonly Dictionary<string, bool> mChanges = new Dictionary<string, bool>();
    }
}
