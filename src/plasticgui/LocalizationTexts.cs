using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace PlasticGui
{
    // The English texts of a localization class: one embedded "Name=text" file each.
    public class LocalizationTexts
    {
        /// <summary>
        /// The texts are not read here but on the first lookup.
        /// </summary>
        public LocalizationTexts(string resourceName)
        {
            mResourceName = resourceName;
        }

        public string GetString(string name, object[] args)
        {
            string text;
            // An unknown name falls back to the name itself, which is then formatted in the same
            // way.
            if (!GetTexts().TryGetValue(name, out text))
                text = name;

            // Without arguments the text is returned as is, so braces in it need no escaping.
            if (args == null || args.Length == 0)
                return text;

            return string.Format(text, args);
        }

        Dictionary<string, string> GetTexts()
        {
            // The lock makes concurrent first lookups load the resource only once; later calls
            // still take it but return the stored map.
            lock (mLock)
            {
                if (mTexts != null)
                    return mTexts;

                mTexts = new Dictionary<string, string>();

                using (Stream stream = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream(mResourceName))
                using (StreamReader reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int separator = line.IndexOf('=');
                        // Lines with no "=" or an empty name are skipped, and a repeated name
                        // keeps its last text; a backslash followed by n becomes a line break.
                        if (separator <= 0)
                            continue;

                        mTexts[line.Substring(0, separator)] =
                            line.Substring(separator + 1).Replace("\\n", "\n");
                    }
                }

                return mTexts;
            }
        }

        Dictionary<string, string> mTexts;
        readonly string mResourceName;
        readonly object mLock = new object();
    }
}
