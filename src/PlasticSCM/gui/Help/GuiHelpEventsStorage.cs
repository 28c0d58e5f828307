/*
 * Reads and writes the GuiHelpEvents text file, an INI-like format with a "[gui]" section and one
 * "[workspace <path>]" section per workspace. Each section holds lines like
 * name=count:3,last:<timestamp>. Load parses every section into one dictionary keyed by section
 * name, then splits the "gui" entry off as the global list and returns the rest as workspace
 * conditions. Save rebuilds the whole file from memory and overwrites it. Both log failures rather
 * than throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

using Codice.Client.Common;
using Codice.LogWrapper;

namespace PlasticGui.Help
{
    internal static class GuiHelpEventsStorage
    {
        /// <summary>
        /// A missing file returns empty collections at once. Otherwise parsing is tried up to three
        /// times, with a 100 ms pause after each failure. If all three fail, empty collections are
        /// returned and the file's previous contents are not kept in memory.
        /// </summary>
        internal static List<GuiHelpEvents.Event> Load(
            string file,
            out Dictionary<string, List<GuiHelpEvents.Event>> workspaceEvents)
        {
            if (!File.Exists(file))
            {
                workspaceEvents = BuildEventsDictionary();
                return new List<GuiHelpEvents.Event>();
            }

            const int RETRIES = 3;

            for (int i = 0; i < RETRIES; i++)
            {
                try
                {
                    Dictionary<string, List<GuiHelpEvents.Event>> parsedFile =
                        ParseFile(file);

                    List<GuiHelpEvents.Event> guiEvents;

                    if (!parsedFile.TryGetValue(GuiSectionName, out guiEvents))
                        guiEvents = new List<GuiHelpEvents.Event>();

                    // Removing the "gui" key leaves only workspace paths as keys, which is what
                    // workspaceEvents must hold.
                    parsedFile.Remove(GuiSectionName);

                    workspaceEvents = parsedFile;
                    return guiEvents;
                }
                catch (Exception e)
                {
                    mLog.ErrorFormat(
                        "The file '{0}' could not be loaded. Error: {1}",
                        file, e.Message);

                    mLog.DebugFormat(
                        "StackTrace: {0}", e.StackTrace);

                    // NOTE: the file might be incorrect because currently another
                    // process is writing it
                    Thread.Sleep(100);
                }
            }

            workspaceEvents = BuildEventsDictionary();
            return new List<GuiHelpEvents.Event>();
        }

        /// <summary>
        /// Writes "[gui]", its event lines and a blank line, then each workspace as "[workspace
        /// /work/ws]" with its events and a blank line. Headers are written even for empty
        /// sections. Errors are logged and swallowed, so the caller gets no sign of whether the
        /// file was written.
        /// </summary>
        internal static void Save(
            string file,
            List<GuiHelpEvents.Event> guiEvents,
            Dictionary<string, List<GuiHelpEvents.Event>> workspaceEvents)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(GuiSectionKey);

                foreach (GuiHelpEvents.Event guiEvent in guiEvents)
                    SerializeEvent(guiEvent, sb);

                sb.AppendLine();

                foreach (KeyValuePair<string, List<GuiHelpEvents.Event>> pair in
                    workspaceEvents)
                {
                    sb.AppendLine(string.Format("{0}{1} {2}{3}",
                        OpenSection, WorkspaceSectionName, pair.Key, CloseSection));

                    foreach (GuiHelpEvents.Event workspaceEvent in pair.Value)
                        SerializeEvent(workspaceEvent, sb);

                    sb.AppendLine();
                }

                File.WriteAllText(file, sb.ToString());
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "The file '{0}' could not be saved. Error: {1}",
                    file, ex.Message);

                mLog.DebugFormat(
                    "StackTrace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads line by line, trimming and skipping blank lines. A section header switches the
        /// target list, reusing the existing list if the same header appears again. Lines before
        /// the first header are ignored, and lines that don't parse as events are logged and
        /// skipped.
        /// </summary>
        static Dictionary<string, List<GuiHelpEvents.Event>> ParseFile(string file)
        {
            Dictionary<string, List<GuiHelpEvents.Event>> result =
                BuildEventsDictionary();

            List<GuiHelpEvents.Event> eventsForCurrentSection = null;

            using (StreamReader reader = new StreamReader(file))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrEmpty(line))
                        continue;

                    string sectionName = GetSectionName(line);

                    if (sectionName != null)
                    {
                        // Found a new section
                        if (!result.TryGetValue(sectionName,
                                out eventsForCurrentSection))
                        {
                            eventsForCurrentSection = new List<GuiHelpEvents.Event>();
                            result.Add(sectionName, eventsForCurrentSection);
                        }

                        continue;
                    }

                    if (eventsForCurrentSection == null)
                    {
                        // We always skip events without a parent section
                        continue;
                    }

                    // Tring to parse an event inside of a section
                    GuiHelpEvents.Event parsedEvent = ParseEvent(line);

                    if (parsedEvent == null)
                    {
                        mLog.WarnFormat(
                            "The line '{0}' could not be parsed ({1})",
                            line, file);
                        continue;
                    }

                    eventsForCurrentSection.Add(parsedEvent);
                }
            }

            return result;
        }

        /// <summary>
        /// Example: event "x" with fields count=2 and last=T is written as "x=count:2,last:T", each
        /// field followed by ',' until the final one is cut.
        /// </summary>
        static void SerializeEvent(GuiHelpEvents.Event guiEvent, StringBuilder builder)
        {
            builder.Append(guiEvent.Name);
            builder.Append(EventKeySeparator);

            foreach (GuiHelpEvents.EventField field in guiEvent.Fields)
            {
                builder.AppendFormat("{0}{1}{2}{3}",
                    field.Name, EventFieldValueSeparator, field.Value, EventFieldsSeparator);
            }

            // Remove the last EventFieldsSeparator
            builder.Remove(builder.Length - 1, 1);

            builder.AppendLine();
        }

        /// <summary>
        /// Splitting on '=' must give exactly two non-empty parts, so a line with no '=' or with a
        /// second '=' is rejected. Fields are split on ',', and each field only at its first ':'.
        /// So "last:12:30" gives name "last" and value "12:30". Fields without ':' are dropped, and
        /// text made only of commas returns null.
        /// </summary>
        static GuiHelpEvents.Event ParseEvent(string line)
        {
            GuiHelpEvents.Event result = new GuiHelpEvents.Event();

            string[] pair = line.Split(
                new string[] { EventKeySeparator },
                StringSplitOptions.RemoveEmptyEntries);

            if (pair.Length != 2)
                return null;

            result.Name = pair[0];

            string[] fields = pair[1].Split(
                new string[] { EventFieldsSeparator },
                StringSplitOptions.RemoveEmptyEntries);

            if (fields.Length == 0)
                return null;

            foreach(string field in fields)
            {
                int delimiterIndex = field.IndexOf(EventFieldValueSeparator);

                if (delimiterIndex == -1 || delimiterIndex == field.Length)
                {
                    // Just skip the wrong ones, keep trynig to parse as much as possible
                    continue;
                }

                GuiHelpEvents.EventField parsedField = new GuiHelpEvents.EventField();

                parsedField.Name = field.Substring(0, delimiterIndex);
                parsedField.Value = field.Substring(delimiterIndex + 1);

                result.Fields.Add(parsedField);
            }

            return result;
        }

        /// <summary>
        /// Returns "gui" for "[gui]" and the trimmed path for a workspace header, e.g. "[workspace
        /// /work/ws]" gives "/work/ws". Anything else gives null, and ParseFile then tries it as an
        /// event line.
        /// </summary>
        static string GetSectionName(string line)
        {
            if (!line.StartsWith(OpenSection) || !line.EndsWith(CloseSection))
                return null;

            if (line == GuiSectionKey)
                return GuiSectionName;

            string workspaceOpenTag = OpenSection + WorkspaceSectionName;
            if (!line.StartsWith(workspaceOpenTag))
                return null;

            // Subtracting the open tag's length plus one drops the closing ']' from the path.
            string wsPath = line.Substring(
                workspaceOpenTag.Length,
                line.Length - workspaceOpenTag.Length - 1);

            return wsPath.Trim();
        }

        /// <summary>
        /// Every parsed dictionary uses PathHelper.GetPathSorter() as its key comparer.
        /// </summary>
        static Dictionary<string, List<GuiHelpEvents.Event>> BuildEventsDictionary()
        {
            return new Dictionary<string, List<GuiHelpEvents.Event>>(
                PathHelper.GetPathSorter());
        }

        const string OpenSection = "[";
        const string CloseSection = "]";
        const string GuiSectionName = "gui";
        const string WorkspaceSectionName = "workspace";

        /// <summary>
        /// Evaluates to "[gui]", the exact line GetSectionName compares against.
        /// </summary>
        const string GuiSectionKey = OpenSection + GuiSectionName + "]";

        const string EventKeySeparator = "=";
        const string EventFieldsSeparator = ",";
        const string EventFieldValueSeparator = ":";

        static readonly ILog mLog = LogManager.GetLogger("GuiHelp");
    }
}
