// Stand-in for ConfigurationFile of the product's utilities (Codice.Utils): a file of [sections] with key=value lines.
using System;
using System.Collections.Generic;
using System.IO;

namespace Codice.Utils
{
    public class ConfigurationFile
    {
        public ConfigurationFile(string path)
        {
            mPath = path;
        }

        public void Load()
        {
            mSections.Clear();

            ConfigurationSection section = null;
            foreach (string line in File.ReadAllLines(mPath))
            {
                string trimmed = line.Trim();

                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    section = GetSection(trimmed.Substring(1, trimmed.Length - 2));
                    continue;
                }

                int separator = trimmed.IndexOf('=');
                if (section == null || separator <= 0)
                    continue;

                section.SetString(trimmed.Substring(0, separator), trimmed.Substring(separator + 1));
            }
        }

        public void Save()
        {
            string folder = Path.GetDirectoryName(mPath);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            using (StreamWriter writer = new StreamWriter(mPath, false))
            {
                foreach (KeyValuePair<string, ConfigurationSection> section in mSections)
                {
                    writer.WriteLine("[" + section.Key + "]");
                    foreach (KeyValuePair<string, string> entry in section.Value.GetEntries())
                        writer.WriteLine(entry.Key + "=" + entry.Value);
                }
            }
        }

        public ConfigurationSection GetSection(string name)
        {
            ConfigurationSection result;
            if (!mSections.TryGetValue(name, out result))
            {
                result = new ConfigurationSection();
                mSections.Add(name, result);
            }

            return result;
        }

        readonly string mPath;
        readonly Dictionary<string, ConfigurationSection> mSections =
            new Dictionary<string, ConfigurationSection>(StringComparer.OrdinalIgnoreCase);
    }
}
