/*
 * Keeps GUI help statistics: for each event name, a count and the time it last happened. Per
 * workspace, it also keeps conditions that record whether something was found and when that was
 * last checked. All values are stored as strings in name/field lists, so GuiHelpEventsStorage can
 * write them back unchanged. InitFromFile or BuildEmpty creates an instance, the Add methods
 * change it and set a dirty flag, and SaveToFile writes only when that flag is set. Every public
 * read and write, and SaveToFile, take the same per-instance lock.
 */
using System;
using System.Collections.Generic;

namespace PlasticGui.Help
{
    public class GuiHelpEvents
    {
        /// <summary>
        /// A missing or repeatedly unreadable file gives empty collections rather than an error.
        /// </summary>
        public static GuiHelpEvents InitFromFile(string filePath)
        {
            GuiHelpEvents result = new GuiHelpEvents();

            result.mGuiEvents = GuiHelpEventsStorage.Load(
                filePath, out result.mWorkspaceConditions);

            return result;
        }

        /// <summary>
        /// Holds the instance's lock for the whole prune-and-write, so no Add call can run between
        /// pruning and writing. It returns without touching the file when nothing changed since the
        /// last save. Pruning happens only here, so in-memory conditions can be older than seven
        /// days until a save.
        /// </summary>
        public static void SaveToFile(string filePath, GuiHelpEvents events, DateTime now)
        {
            lock (events.mLock)
            {
                if (!events.mbIsDirty)
                    return;

                CleanWorkspaceConditions(events.mWorkspaceConditions, now);

                GuiHelpEventsStorage.Save(
                    filePath, events.mGuiEvents, events.mWorkspaceConditions);

                events.mbIsDirty = false;
            }
        }

        /// <summary>
        /// Creates an instance with no events and no workspace conditions, without reading any
        /// file.
        /// </summary>
        public static GuiHelpEvents BuildEmpty()
        {
            GuiHelpEvents result = new GuiHelpEvents();

            result.mGuiEvents = new List<Event>();
            result.mWorkspaceConditions = new Dictionary<string, List<Event>>();

            return result;
        }

        /// <summary>
        /// Events not tied to a workspace, each carrying "count" and "last" fields.
        /// </summary>
        List<Event> mGuiEvents;
        /// <summary>
        /// Keyed by workspace path; each list holds events with "found" and "last" fields.
        /// </summary>
        Dictionary<string, List<Event>> mWorkspaceConditions;
        /// <summary>
        /// Set by every Add call and cleared only by SaveToFile after writing.
        /// </summary>
        bool mbIsDirty;

        object mLock = new object();
        /// <summary>
        /// Seven days; workspace condition events whose "last" timestamp is older than this are
        /// dropped on save.
        /// </summary>
        static readonly TimeSpan mWorkspaceConditionsTimeLimit = new TimeSpan(7, 0, 0, 0);

        /// <summary>
        /// A named entry with ordered name/value fields; names are matched with ordinal,
        /// case-sensitive string equality.
        /// </summary>
        internal class Event
        {
            public string Name;
            public List<EventField> Fields = new List<EventField>();
        }

        internal class EventField
        {
            public string Name;
            public string Value;
        }

        const string COUNT = "count";
        const string LAST = "last";
        const string FOUND = "found";

        GuiHelpEvents()
        {
        }

        /// <summary>
        /// Creates the event and its fields on first use, then bumps the count and overwrites
        /// "last".
        /// </summary>
        public void AddGuiEvent(
            string guiEventName,
            DateTime now)
        {
            lock (mLock)
            {
                Event guiEvent = GetEventForAdd(guiEventName, mGuiEvents);

                EventField eventCountField = GetEventFieldForAdd(
                    GuiHelpEvents.COUNT, guiEvent.Fields);

                // Example: an absent value becomes "1" and "4" becomes "5". An unparsable value
                // parses as 0 and so becomes "1".
                eventCountField.Value = (eventCountField.Value == null) ?
                    "1" :
                    (ParseInt(eventCountField.Value) + 1).ToString();

                EventField eventLastField = GetEventFieldForAdd(
                    GuiHelpEvents.LAST, guiEvent.Fields);

                eventLastField.Value = FormatDateTime(now);

                mbIsDirty = true;
            }
        }

        /// <summary>
        /// Records the latest outcome for one event in one workspace, creating the workspace entry
        /// and the event as needed. The previous value is overwritten, not accumulated.
        /// </summary>
        public void AddWorkspaceCondition(
            string workspacePath,
            string guiEventName,
            DateTime now,
            bool found)
        {
            lock (mLock)
            {
                List<Event> eventsForWorkspace;

                if (!mWorkspaceConditions.TryGetValue(
                    workspacePath, out eventsForWorkspace))
                {
                    eventsForWorkspace = new List<Event>();

                    mWorkspaceConditions.Add(
                        workspacePath, eventsForWorkspace);
                }

                Event eventForWorkspace = GetEventForAdd(
                    guiEventName, eventsForWorkspace);

                EventField wsCondition = GetEventFieldForAdd(
                    GuiHelpEvents.FOUND, eventForWorkspace.Fields);

                // Stored lowercase, "true" or "false", which ParseBool reads back.
                wsCondition.Value = found.ToString().ToLower();

                // Update timestamp
                wsCondition = GetEventFieldForAdd(
                    GuiHelpEvents.LAST, eventForWorkspace.Fields);

                wsCondition.Value = FormatDateTime(now);

                mbIsDirty = true;
            }
        }

        /// <summary>
        /// Returns 0 when the event was never recorded or its count is empty or unparsable.
        /// </summary>
        public int GetEventCount(string guiEventName)
        {
            lock (mLock)
            {
                EventField count = GetEventFieldForRead(
                    guiEventName, COUNT, mGuiEvents);

                if (count == null || string.IsNullOrEmpty(count.Value))
                    return 0;

                return ParseInt(count.Value);
            }
        }

        /// <summary>
        /// DateTime.MinValue is returned both for an event never recorded and for an unreadable
        /// timestamp.
        /// </summary>
        public DateTime GetEventLastTimestamp(string guiEventName)
        {
            lock (mLock)
            {
                EventField last = GetEventFieldForRead(
                    guiEventName, LAST, mGuiEvents);

                if (last == null || string.IsNullOrEmpty(last.Value))
                    return DateTime.MinValue;

                return ParseDateTime(last.Value);
            }
        }

        /// <summary>
        /// A missing workspace, event or field, or a value bool.TryParse rejects, gives false, the
        /// same as a stored "false".
        /// </summary>
        public bool GetWorkspaceCondition(string workspacePath, string guiEventName)
        {
            lock (mLock)
            {
                List<Event> eventsForWorkspace;

                if (!mWorkspaceConditions.TryGetValue(
                    workspacePath, out eventsForWorkspace))
                    return false;

                EventField wsCondition = GetEventFieldForRead(
                    guiEventName, FOUND, eventsForWorkspace);

                if (wsCondition == null || string.IsNullOrEmpty(
                    wsCondition.Value))
                    return false;

                return ParseBool(wsCondition.Value);
            }
        }

        /// <summary>
        /// Same MinValue fallback as GetEventLastTimestamp, looked up within the given workspace's
        /// events.
        /// </summary>
        public DateTime GetWorkspaceConditionLastTimestamp(
            string workspacePath, string guiEventName)
        {
            lock (mLock)
            {
                List<Event> eventsForWorkspace;

                if (!mWorkspaceConditions.TryGetValue(
                    workspacePath, out eventsForWorkspace))
                    return DateTime.MinValue;

                EventField wsCondition = GetEventFieldForRead(
                    guiEventName, LAST, eventsForWorkspace);

                if (wsCondition == null || string.IsNullOrEmpty(
                    wsCondition.Value))
                    return DateTime.MinValue;

                return ParseDateTime(wsCondition.Value);
            }
        }

        /// <summary>
        /// Removes workspace events whose "last" is more than seven days before now, and events
        /// with no "last" field are kept. An unparsable timestamp becomes DateTime.MinValue and is
        /// therefore removed. Example: eight days old is removed, six days old is kept.
        /// </summary>
        static void CleanWorkspaceConditions(
            Dictionary<string, List<Event>> workspaceEvents,
            DateTime now)
        {
            List<string> workspacesToRemove = new List<string>();

            foreach (KeyValuePair<string, List<Event>> pair in workspaceEvents)
            {
                // Walking backwards lets RemoveAt drop items without shifting ones not yet
                // visited.
                for (int i = pair.Value.Count - 1; i >= 0; i--)
                {
                    Event workspaceEvent = pair.Value[i];

                    EventField lastTimestamp = FindEventField(
                        LAST, workspaceEvent.Fields);

                    if (lastTimestamp == null)
                        continue;

                    DateTime timestamp = ParseDateTime(lastTimestamp.Value);

                    if (now - timestamp > mWorkspaceConditionsTimeLimit)
                        pair.Value.RemoveAt(i);
                }

                // Emptied workspaces are removed after the loop, because removing dictionary keys
                // while enumerating it would throw.
                if (pair.Value.Count == 0)
                    workspacesToRemove.Add(pair.Key);
            }

            if (workspacesToRemove.Count == 0)
                return;

            foreach (string workspace in workspacesToRemove)
            {
                workspaceEvents.Remove(workspace);
            }
        }

        /// <summary>
        /// Returns the first event with this name, or appends a new empty one, so names stay unique
        /// in lists built through this method.
        /// </summary>
        static Event GetEventForAdd(string guiEventName, List<Event> events)
        {
            Event result = GetEvent(guiEventName, events);

            if (result != null)
                return result;

            result = new Event();
            result.Name = guiEventName;
            events.Add(result);

            return result;
        }

        /// <summary>
        /// Same find-or-append rule as GetEventForAdd, applied to fields by name.
        /// </summary>
        static EventField GetEventFieldForAdd(string name, List<EventField> fields)
        {
            EventField result = FindEventField(name, fields);

            if (result != null)
                return result;

            result = new EventField();
            result.Name = name;
            fields.Add(result);
            return result;
        }

        /// <summary>
        /// Returns null when either the event or the field is absent.
        /// </summary>
        static EventField GetEventFieldForRead(
            string guiEventName, string name, List<Event> events)
        {
            Event result = GetEvent(guiEventName, events);

            if (result == null)
                return null;

            return FindEventField(name, result.Fields);
        }

        static Event GetEvent(string guiEventName, List<Event> events)
        {
            foreach(Event guiEvent in events)
            {
                if (guiEvent.Name == guiEventName)
                    return guiEvent;
            }

            return null;
        }

        static EventField FindEventField(string name, List<EventField> fields)
        {
            foreach(EventField eventField in fields)
            {
                if (eventField.Name == name)
                    return eventField;
            }

            return null;
        }

        /// <summary>
        /// Fixed format with milliseconds. It contains ':' characters, which the storage parser
        /// keeps because it splits each field only at its first ':'.
        /// </summary>
        static string FormatDateTime(DateTime timestamp)
        {
            return timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        /// <summary>
        /// Uses DateTime.TryParse with the current culture; failures map to DateTime.MinValue.
        /// </summary>
        static DateTime ParseDateTime(string str)
        {
            DateTime result;

            return DateTime.TryParse(str, out result)
                ? result
                : DateTime.MinValue;
        }

        static int ParseInt(string str)
        {
            int result;

            return int.TryParse(str, out result)
                ? result
                : 0;
        }

        static bool ParseBool(string str)
        {
            bool result;

            return bool.TryParse(str, out result)
                ? result
                : false;
        }
    }
}
