using System;
using System.Collections;
using System.IO;

using Codice.Utils;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    /// <summary>
    /// File layout per workspace: a GUID line, then for each view a "ViewType=default query" line,
    /// its stored queries one per line, and a "#" line; a "#WORKSPACE#" line closes the workspace.
    /// Files without GUID lines are the shared format read by LoadPreferencesAllWorkspaces.
    /// </summary>
    public class ViewStoredQuerySetSerializer
    {
        public ViewStoredQuerySetSerializer() :
            this(GetDefaultFileName())
        {
        }

        public ViewStoredQuerySetSerializer(string fileName)
        {
            mConfigFile = fileName;
        }

        public Hashtable Load()
        {
            Hashtable result = new Hashtable();

            if (!File.Exists(mConfigFile))
                return result;

            StreamReader sr = null;

            try
            {
                sr = new StreamReader(mConfigFile);

                string guid = sr.ReadLine();

                while (guid != null)
                {
                    string sGUID = guid;

                    Hashtable QuerySets = new Hashtable();

                    guid = sr.ReadLine();

                    while ((guid != null) && (guid != WORKSPACE_SEPARATOR))
                    {
                        // A line without "=" makes IndexOf return -1, so Substring throws and Load
                        // fails after closing the reader.
                        int iSepIndex = guid.IndexOf("=");
                        string sType = guid.Substring(0, iSepIndex);
                        string Query = guid.Substring(iSepIndex + 1);

                        QuerySet set = new QuerySet();
                        set.DefaultQuery = Query;

                        guid = sr.ReadLine();

                        // A stored query that is exactly "#" or "#WORKSPACE#" would be read as a
                        // separator, so queries must never equal either.
                        while ((guid != null) && (guid != SEPARATOR))
                        {
                            set.AddQuery(guid);
                            guid = sr.ReadLine();
                        }

                        // Sets with unknown type names are read so that parsing stays aligned,
                        // then dropped.
                        var type = GetViewType(sType);
                        if (type != ViewType.None)
                            QuerySets.Add(type, set);

                        guid = sr.ReadLine();
                    }

                    // A line that is not a GUID throws FormatException, and a repeated workspace
                    // GUID makes Hashtable.Add throw.
                    result.Add(new System.Guid(sGUID), QuerySets);

                    guid = sr.ReadLine();
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return result;
        }

        public void Save(Hashtable table)
        {
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(mConfigFile, false);

                // Hashtable order is unspecified, so workspaces and views may be written in a
                // different order each save.
                foreach (System.Guid guid in table.Keys)
                {
                    sw.WriteLine(string.Format("{0}", guid));

                    Hashtable QuerySets = table[guid] as Hashtable;

                    foreach (ViewType eViewType in QuerySets.Keys)
                    {
                        QuerySet set = QuerySets[eViewType] as QuerySet;

                        // The enum name is written here, which ViewTypeParser reads back on load.
                        sw.WriteLine(string.Format("{0}={1}", eViewType.ToString(), set.DefaultQuery));

                        foreach (string stored_query in set.QueryList)
                        {
                            sw.WriteLine(string.Format("{0}", stored_query));
                        }
                        sw.WriteLine(SEPARATOR);
                    }
                    sw.WriteLine(WORKSPACE_SEPARATOR);
                }
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Reports the shared format when the first line is not a GUID. An empty file gives a null
        /// first line, Guid throws, and the result is false.
        /// </summary>
        internal bool IsPreferencesByWorkspace()
        {
            // File doesn't exist, back compatibility is not required
            if (!File.Exists(mConfigFile))
                return true;

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(mConfigFile);

                string firstLine = sr.ReadLine();

                try
                {
                    new System.Guid(firstLine);
                }
                catch
                {
                    return false;
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the shared preferences to every listed workspace. All entries reference the same
        /// Hashtable until the file is reloaded. A duplicate workspace Id makes Add throw.
        /// </summary>
        internal void SetPreferencesByWorkspace(IList workspaces)
        {
            if (!File.Exists(mConfigFile))
                return;

            Hashtable newTable = new Hashtable();
            Hashtable oldPreferences = LoadPreferencesAllWorkspaces();
            foreach (WorkspaceInfo wkInfo in workspaces)
            {
                newTable.Add(wkInfo.Id, oldPreferences);
            }

            Save(newTable);
        }

        /// <summary>
        /// Reads the shared format: view blocks only, with no GUID or "#WORKSPACE#" lines.
        /// </summary>
        Hashtable LoadPreferencesAllWorkspaces()
        {
            Hashtable result = new Hashtable();

            if (!File.Exists(mConfigFile))
                return result;

            StreamReader sr = null;

            try
            {
                sr = new StreamReader(mConfigFile);

                string view_type = sr.ReadLine();

                while (view_type != null)
                {
                    int iSepIndex = view_type.IndexOf("=");
                    string sType = view_type.Substring(0, iSepIndex);
                    string Query = view_type.Substring(iSepIndex + 1);

                    QuerySet set = new QuerySet();
                    set.DefaultQuery = Query;

                    view_type = sr.ReadLine();

                    while ((view_type != null) && (view_type != SEPARATOR))
                    {
                        set.AddQuery(view_type);
                        view_type = sr.ReadLine();
                    }

                    var type = GetViewType(sType);
                    if (type != ViewType.None)
                        result.Add(type, set);

                    view_type = sr.ReadLine();
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return result;
        }

        static string GetDefaultFileName()
        {
            return Path.Combine(
                UserConfigFolder.GetFolder(),
                CONFIG_FILE_NAME);
        }

        static ViewType GetViewType(string typeName)
        {
            if (ViewTypeParser.TryParse(typeName, out ViewType type))
                return type;

            // Falls back to the full type names found in older files. Both changeset view names
            // map to ChangesetsView.
            return WindowsTypeToViewType(typeName);
        }

        static ViewType WindowsTypeToViewType(string typeName)
        {
            switch (typeName)
            {
                case "Codice.CM.Client.Gui.AttributeViewInfo":
                    return ViewType.AttributesView;
                case "Codice.CM.Client.Gui.BranchViewInfo":
                    return ViewType.BranchesView;
                case "Codice.CM.Client.Gui.ChangesetViewInfo":
                case "Codice.CM.Client.Gui.ChangesetsInBranchViewInfo":
                    return ViewType.ChangesetsView;
                case "Codice.CM.Client.Gui.MarkerViewInfo":
                    return ViewType.LabelsView;
                case "Codice.CM.Client.Gui.ReviewViewInfo":
                    return ViewType.MergeRequestsView;
                case "Codice.CM.Client.Gui.ShelveViewInfo":
                    return ViewType.ShelvesView;
            }

            return ViewType.None;
        }

        string mConfigFile;

        const string CONFIG_FILE_NAME = "queries.conf";
        const string SEPARATOR = "#";
        const string WORKSPACE_SEPARATOR = "#WORKSPACE#";
    }
}
