using System;
using System.Collections.Generic;

using log4net;

namespace Codice.CM.SemanticMerge.Gui
{
    /// <summary>
    /// Maps conflict kinds to an automatic resolution read from a string such as
    /// "eviltwin-src;changedelete-dst".
    /// </summary>
    public class AutomaticConflictConfigurator
    {
        /// <summary>
        /// Parse errors are logged, not thrown. Entries parsed before the failure stay in effect.
        /// </summary>
        public AutomaticConflictConfigurator(string entries)
        {
            mConflicts = new Dictionary<string, MergeContributorType>();

            try
            {
                Parse(entries);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "The conflict entries '{0}' could not been resolved. Error {1}",
                    entries,
                    ex.Message);
            }
        }

        public MergeContributorType GetResolutionType(Conflict conflict)
        {
            MergeContributorType type;

            // An "all" entry overrides every per-kind entry.
            if (mConflicts.TryGetValue(ALL, out type))
                return type;

            string conflictKey = GetConflictKey(conflict);

            if (conflictKey == null)
                return MergeContributorType.None;

            if (mConflicts.TryGetValue(conflictKey, out type))
                return type;

            return MergeContributorType.None;
        }

        void Parse(string entries)
        {
            if (entries == null
                || entries == string.Empty)
                return;

            // The whole string is lowercased so keys match the lowercase constants whatever the
            // input case.
            entries = entries.ToLower();

            string[] splittedEntries = entries.Split(
                ENTRY_SEPARATOR,
                StringSplitOptions.None);

            foreach (string entry in splittedEntries)
            {
                ParseEntry(entry);
            }
        }

        void ParseEntry(string entry)
        {
            // Each entry needs a '-', otherwise indexing [1] throws and the remaining entries are
            // skipped. Parts after a second '-' are ignored. Keys are used untrimmed while values
            // are trimmed, and a duplicate key throws.
            string[] keyvalue = entry.Split(KEY_VALUE_SEPARATOR, StringSplitOptions.None);

            string conflictType = keyvalue[0];
            string conflictResolution = keyvalue[1];

            mConflicts.Add(conflictType, GetConflictResolution(conflictResolution));
        }

        string GetConflictKey(Conflict conflict)
        {
            if (conflict is ModifiedModifiedConflict)
            {
                return MODIFIED_MODIFIED;
            }

            if (conflict is EvilTwinConflict)
            {
                EvilTwinConflict evilTwin = (EvilTwinConflict)conflict;

                if (evilTwin.IsMovedEvilTwin)
                    return MOVED_EVIL;

                return EVIL_TWIN;
            }

            if (conflict is ChangeDeleteConflict)
            {
                ChangeDeleteConflict changeDelete = (ChangeDeleteConflict)conflict;

                // Within each direction, a moved difference selects the move variant of the key.
                if (changeDelete.IsChangeDelete)
                {
                    if (conflict.SrcDiff.Type == DifferenceType.Moved)
                        return MOVED_DELETE;

                    return CHANGE_DELETE;
                }

                if (conflict.DstDiff.Type == DifferenceType.Moved)
                    return DEL_MOVE;

                return DEL_CHANGE;
            }

            if (conflict is AddedMovedConflict)
            {
                AddedMovedConflict addedMoved = (AddedMovedConflict)conflict;

                if (addedMoved.IsAddedMoved)
                    return ADD_MOVE;

                return MOVE_ADD;
            }

            if (conflict is DivergentMoveConflict)
            {
                return DIVERGENT_MOVE;
            }

            if (conflict is CycleMovedConflict)
            {
                return CYCLE_MOVE;
            }

            return string.Empty;
        }

        MergeContributorType GetConflictResolution(string resolution)
        {
            resolution = resolution.Trim().ToLower();

            if (resolution == SRC)
                return MergeContributorType.KeepSource;

            if (resolution == DST)
                return MergeContributorType.KeepDestination;

            // Anything other than src or dst maps to None.
            return MergeContributorType.None;
        }

        Dictionary<string, MergeContributorType> mConflicts = new Dictionary<string, MergeContributorType>();

        const string ALL = "all";

        const string MODIFIED_MODIFIED = "modifiedmodified";
        const string MOVED_EVIL = "movedeviltwin";
        const string EVIL_TWIN = "eviltwin";
        const string MOVED_DELETE = "movedelete";
        const string CHANGE_DELETE = "changedelete";
        const string DEL_MOVE = "deletemove";
        const string DEL_CHANGE = "deletechange";
        const string ADD_MOVE = "addmove";
        const string MOVE_ADD = "moveadd";
        const string DIVERGENT_MOVE = "divergentmove";
        const string CYCLE_MOVE = "cyclemove";

        const string SRC = "src";
        const string DST = "dst";

        static readonly char[] ENTRY_SEPARATOR = new char[] { ';' };
        static readonly char[] KEY_VALUE_SEPARATOR = new char[] { '-' };

        static readonly ILog mLog = log4net.LogManager.GetLogger("SemanticMerge");
    }
}
