// Stand-in for the client core's storage of the diff and merge tools (Codice.Client.Common): the DiffTools= and
// MergeTools= lines of client.conf, each a JSON array; the other lines of the file are kept.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

using Codice.Utils;

namespace Codice.Client.Common
{
    static class ToolsEntries
    {
        internal static void Read(ClientConfigData data)
        {
            foreach (string line in ReadLines())
            {
                if (line.StartsWith(DIFF_TOOLS))
                    data.DiffTools = JsonSerializer.Deserialize<DiffToolData[]>(
                        line.Substring(DIFF_TOOLS.Length), mOptions);

                if (line.StartsWith(MERGE_TOOLS))
                    data.MergeTools = JsonSerializer.Deserialize<MergeToolData[]>(
                        line.Substring(MERGE_TOOLS.Length), mOptions);
            }
        }

        internal static void Write(ClientConfigData data)
        {
            List<string> lines = ReadLines().FindAll(
                line => !line.StartsWith(DIFF_TOOLS) && !line.StartsWith(MERGE_TOOLS));

            if (data.DiffTools != null)
                lines.Add(DIFF_TOOLS + JsonSerializer.Serialize(data.DiffTools, mOptions));

            if (data.MergeTools != null)
                lines.Add(MERGE_TOOLS + JsonSerializer.Serialize(data.MergeTools, mOptions));

            File.WriteAllLines(GetFile(), lines);
        }

        static List<string> ReadLines()
        {
            string file = GetFile();
            return File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
        }

        static string GetFile()
        {
            return UserConfigFolder.GetConfigFile("client.conf");
        }

        const string DIFF_TOOLS = "DiffTools=";
        const string MERGE_TOOLS = "MergeTools=";

        static readonly JsonSerializerOptions mOptions = new JsonSerializerOptions { IncludeFields = true };
    }
}
