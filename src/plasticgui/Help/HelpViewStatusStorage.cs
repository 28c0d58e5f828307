/*
 * Persists which help entries the user has dismissed or has seen. Keys marked "don't show again"
 * live in a plain text file, one key per line; the file is read as a set and rewritten in full on
 * each change. Keys marked "already seen" live in a configuration file handled by
 * ConfigurationManager, each mapped to the time it was seen, so they can be filtered by date. Both
 * files sit in the user config folder. The KeyStorage methods log errors instead of throwing them.
 * Reading keys back parses each string into a HelpEntry and skips any that fail to parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.Help
{
    public static class HelpViewStatusStorage
    {
        /// <summary>
        /// A set of keys stored one per line in the file at the given path. Each operation reads
        /// the whole file, and any change writes the whole file back.
        /// </summary>
        public static class KeyStorage
        {
            public static void AddKeyToStore(string storeFile, string key)
            {
                try
                {
                    // A missing file counts as an empty store; the first add creates it.
                    HashSet<string> entries = File.Exists(storeFile) ?
                        new HashSet<string>(File.ReadAllLines(storeFile)) :
                        new HashSet<string>();

                    // The key is trimmed before it is checked and stored, which matches the
                    // trimming GetKeys applies to each line.
                    string helpEntry = key.Trim();

                    // A key that is already present causes no write, so the file is not rewritten
                    // for nothing.
                    if (entries.Contains(helpEntry))
                        return;
                        
                    entries.Add(helpEntry);

                    // Writing the set back also drops duplicate lines the file may have held; the
                    // line order follows the set's enumeration, not insertion.
                    File.WriteAllLines(storeFile, entries.ToArray());
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat(
                        "Unable to add key '{0}' to help status store: {1}", key, ex.Message);
                    mLog.DebugFormat("Stack trace:{0}{1}",
                        Environment.NewLine, ex.StackTrace);
                }
            }

            public static void RemoveKeyFromStore(string storeFile, string key)
            {
                // There is nothing to remove from a missing file, so the file is not created.
                if (!File.Exists(storeFile))
                    return;

                try
                {
                    HashSet<string> entries = new HashSet<string>(File.ReadAllLines(storeFile));

                    if (!entries.Contains(key))
                        return;

                    entries.Remove(key);
                    File.WriteAllLines(storeFile, entries.ToArray());
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat(
                        "Unable to remove key '{0}' from help status store: {1}", key, ex.Message);
                    mLog.DebugFormat("Stack trace:{0}{1}",
                        Environment.NewLine, ex.StackTrace);
                }
            }

            /// <summary>
            /// Returns null, not an empty set, when the file is missing or cannot be read, so
            /// callers must check for null. Lines that are not HelpEntry names are logged and
            /// skipped.
            /// </summary>
            public static HashSet<HelpEntry> GetKeys(string storeFile)
            {
                if (!File.Exists(storeFile))
                    return null;

                try
                {
                    HashSet<HelpEntry> entries = new HashSet<HelpEntry>();

                    foreach (string entry in File.ReadAllLines(storeFile))
                    {
                        HelpEntry helpEntry;

                        if (!TryParseHelpEntry(entry.Trim(), out helpEntry))
                            continue;

                        entries.Add(helpEntry);
                    }

                    return entries;
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat(
                        "Unable to read the help status store: {0}", ex.Message);
                    mLog.DebugFormat("Stack trace:{0}{1}",
                        Environment.NewLine, ex.StackTrace);

                    return null;
                }
            }

            /// <summary>
            /// A missing file and a read error both give false. The key is compared with the lines
            /// exactly as stored, with no trimming.
            /// </summary>
            public static bool IsKeyInStore(string storeFile, string key)
            {
                if (!File.Exists(storeFile))
                    return false;

                try
                {
                    HashSet<string> entries = new HashSet<string>(
                        File.ReadAllLines(storeFile));

                    return entries.Contains(key);
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat(
                        "Unable to read the help status store: {0}", ex.Message);
                    mLog.DebugFormat("Stack trace:{0}{1}",
                        Environment.NewLine, ex.StackTrace);

                    return false;
                }
            }
        }

        /// <summary>
        /// The don't-show-again methods wrap KeyStorage with the fixed file in the user config
        /// folder.
        /// </summary>
        public static void AddDontShowAgain(string key)
        {
            KeyStorage.AddKeyToStore(GetDontShowAgainFile(), key);
        }

        public static void RemoveDontShowAgain(string key)
        {
            KeyStorage.RemoveKeyFromStore(GetDontShowAgainFile(), key);
        }

        public static bool IsDontShowAgain(string key)
        {
            return KeyStorage.IsKeyInStore(GetDontShowAgainFile(), key);
        }

        /// <summary>
        /// Gives null when the file is missing or unreadable, as GetKeys does.
        /// </summary>
        public static HashSet<HelpEntry> GetDontShowAgainKeys()
        {
            return KeyStorage.GetKeys(GetDontShowAgainFile());
        }

        /// <summary>
        /// Keeps keys whose stored time, cut to its day, is not before date. Because date is
        /// compared as given, pass midnight of a day to keep every key seen at any time on that
        /// day.
        /// </summary>
        public static HashSet<HelpEntry> GetAlreadySeenKeysInDate(DateTime date)
        {
            HashSet<HelpEntry> result = new HashSet<HelpEntry>();

            ConfigurationSection section = ConfigurationManager.GetSection(
                GetAlreadySeenFile(),
                string.Empty);

            foreach (string stringKey in section.GetKeys())
            {
                DateTime keyDate = section.GetDateTime(stringKey, 0L);

                if (keyDate.Date < date)
                    continue;

                HelpEntry entry;

                // Keys that do not name a HelpEntry are left out of the result.
                if (!TryParseHelpEntry(stringKey.Trim(), out entry))
                    continue;

                result.Add(entry);
            }

            return result;
        }

        /// <summary>
        /// Records the key with the given time and saves the file at once, so the mark survives a
        /// restart.
        /// </summary>
        public static void AddAlreadySeen(string key, DateTime now)
        {
            string file = GetAlreadySeenFile();

            ConfigurationManager.GetSection(file, string.Empty).
                SetDateTime(key, now);
            ConfigurationManager.Save(file);
        }

        static string GetDontShowAgainFile()
        {
            return UserConfigFolder.GetConfigFile(DONT_SHOW_AGAIN_FILE_NAME);
        }

        static string GetAlreadySeenFile()
        {
            return UserConfigFolder.GetConfigFile(ALREADY_SEEN_FILE_NAME);
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and also accepts numeric strings. On failure the
        /// result stays None, the error is logged and false is returned.
        /// </summary>
        static bool TryParseHelpEntry(string value, out HelpEntry result)
        {
            result = HelpEntry.None;

            try
            {
                result = (HelpEntry)Enum.Parse(typeof(HelpEntry), value);
                return true;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Cannot parse the help entry '{0}': {1}",
                    value, ex.Message);
                mLog.DebugFormat("Stack trace:{0}{1}",
                    Environment.NewLine, ex.StackTrace);
                return false;
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("HelpStatusStore");

        const string DONT_SHOW_AGAIN_FILE_NAME = "guihelp-dontshowagain.conf";
        const string ALREADY_SEEN_FILE_NAME = "guihelp-alreadyseen.conf";
    }
}
