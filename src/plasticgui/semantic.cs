/*
 * Turns raw command-line arguments, starting at a given index, into a key/value dictionary and
 * adds entries from the semantic merge config file. Dash-prefixed arguments become key or
 * key=value entries, a contributor flag takes the next argument as its value, and bare arguments
 * are held as positional file arguments. Config entries fill only keys the command line left out,
 * and config positional arguments are used only when the command line has none. Positional values
 * are then stored under keys taken from the file-param order, by default -s, -d, -b and -r.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;

using log4net;

namespace Codice.CM.SemanticMerge.Gui
{
    public class SemanticCommandLineArguments
    {
        /// <summary>
        /// StringDictionary lowercases keys and returns null for a missing key, so lookups ignore
        /// case and absent options read as null.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return mResultArguments[key];
            }
        }

        public bool HasArguments { get { return mResultArguments.Count > 0; } }
        public bool IsDisplayUsage { get { return mbIsDisplayUsage; } }

        internal string[] TestingRawCLIArgs;

        public SemanticCommandLineArguments(string[] args, int firstArgumentToProcess)
        {
            int tick = Environment.TickCount;
            TestingRawCLIArgs = args;
            mFirstArgumentToProcess = firstArgumentToProcess;

            // The command line must be parsed first, because ParseConfigArguments resets
            // mFirstArgumentToProcess to 0 for the config lines.
            SemanticArguments semanticArguments = ParseArguments(args);
            mResultArguments = semanticArguments.Arguments;
            ArrayList fileIndependentArguments = semanticArguments.FileIndependentArguments;

            SemanticArguments configArguments = ParseConfigArguments();
            foreach (string key in configArguments.Arguments.Keys)
            {
                // A key set on the command line wins, so its config value is skipped instead of
                // tripping the duplicate check in AddArgument.
                if (mResultArguments.ContainsKey(key))
                    continue;

                AddArgument(mResultArguments, key, configArguments.Arguments[key]);
            }

            // Checked before positional arguments are stored, so only explicit options can request
            // usage.
            mbIsDisplayUsage = HasUsageArgument(mResultArguments);

            if (fileIndependentArguments.Count == 0)
                fileIndependentArguments = configArguments.FileIndependentArguments;

            // This must run after the config merge, because the file-param order is read from
            // mResultArguments and can come from either source.
            SaveFileIndependentArguments(fileIndependentArguments);

            mLog.DebugFormat("Log configured. CommandLineArguments (some cla's): {0} ms",
                Environment.TickCount - tick);
            mLog.DebugFormat("Arguments: {0}", DebugHandler.PrintArgs(args));
        }

        /// <summary>
        /// Options with an empty value come back as the bare key. Keys are the lowercased form
        /// StringDictionary stores.
        /// </summary>
        public string[] GetArgsAsArray()
        {
            return mResultArguments.Cast<DictionaryEntry>().Select(entry =>
            {
                var key = entry.Key.ToString();
                var arg = entry.Value?.ToString();
                return String.IsNullOrEmpty(arg) ? key : key + "=" + arg;
            }).ToArray();
        }

        bool HasUsageArgument(StringDictionary mResultArguments)
        {
            foreach (string arg in USAGE)
            {
                if (mResultArguments[arg] != null)
                    return true;
            }

            return false;
        }

        class SemanticArguments
        {
            internal StringDictionary Arguments { get; private set; }
            internal ArrayList FileIndependentArguments { get; private set; }

            internal SemanticArguments(
                StringDictionary arguments, ArrayList fileIndependentArguments)
            {
                Arguments = arguments;
                FileIndependentArguments = fileIndependentArguments;
            }
        }

        /// <summary>
        /// Empty arguments are ignored. A contributor flag followed by nothing is dropped, since
        /// the loop ends with the flag still pending.
        /// </summary>
        SemanticArguments ParseArguments(string[] args)
        {
            StringDictionary retArguments = new StringDictionary();
            ArrayList fileIndependentParams = new ArrayList();
            bool isContributorParam = false;
            string contributorArg = string.Empty;

            for (int i = mFirstArgumentToProcess; i < args.Length; i++)
            {
                string arg = args[i];

                if (arg == string.Empty)
                    continue;

                if (CommandLineInfoParser.IsContributor(arg))
                {
                    isContributorParam = true;
                    contributorArg = arg;
                    continue;
                }

                if (isContributorParam)
                {
                    isContributorParam = false;
                    AddArgument(retArguments, contributorArg, arg);
                    contributorArg = string.Empty;
                    continue;
                }

                // Only a leading '-' marks an option here. "/?" in USAGE is found only if a config
                // line or key already holds it, not through this branch.
                if (arg[0] == '-')
                {
                    ParseSingleArgument(retArguments, arg);
                    continue;
                }

                fileIndependentParams.Add(arg);
            }

            return new SemanticArguments(retArguments, fileIndependentParams);
        }

        SemanticArguments ParseConfigArguments()
        {
            SemanticConfigFile confFile = new SemanticConfigFile(ToolConfig.GetSemanticMergeConfigFileName());
            confFile.Load();

            mFirstArgumentToProcess = 0;

            return ParseArguments(confFile.GetArguments());
        }

        /// <summary>
        /// Splits at the first '='. "-x=a=b" gives key "-x" and value "a=b", and both "-x=" and
        /// "-x" give "-x" with an empty value.
        /// </summary>
        void ParseSingleArgument(StringDictionary arguments, string s)
        {
            int idx = s.IndexOf('=');

            if (idx > -1)
            {
                string strKey = s.Substring(0, idx);

                if (s.Length > idx + 1)
                {
                    AddArgument(arguments, strKey, s.Substring(idx + 1));
                }
                else
                {
                    AddArgument(arguments, strKey, string.Empty);
                }
            }
            else
            {
                AddArgument(arguments, s, string.Empty);
            }
        }

        /// <summary>
        /// A repeated key throws instead of overwriting, e.g. "-s=a" given twice, or "-s=a" plus a
        /// first positional file that also maps to -s.
        /// </summary>
        void AddArgument(StringDictionary arguments, string key, string arg)
        {
            if (arguments.ContainsKey(key))
                throw new Exception(string.Format("Duplicated argument {0}", key));

            arguments.Add(key, arg);
        }

        /// <summary>
        /// Positional values pair with keys in order, and any beyond the key count are dropped.
        /// With the default order, "a.cs b.cs" gives -s=a.cs and -d=b.cs.
        /// </summary>
        void SaveFileIndependentArguments(ArrayList fileIndependentArguments)
        {
            string[] fileIndependentParamNames = GetFileParamKeyList();

            int i = 0;
            foreach (string s in fileIndependentArguments)
            {
                if (i == fileIndependentParamNames.Length)
                {
                    break;
                }

                AddArgument(mResultArguments, fileIndependentParamNames[i], s);
                i++;
            }
        }

        string[] GetFileParamKeyList()
        {
            string fileParamOrder = GetFileParamOrder();
            string[] paramList = fileParamOrder.Split(FPO_SEPARATOR);

            for (int i = 0; i < paramList.Length; i++)
            {
                string key = paramList[i];
                // A one-letter key takes a single dash and a longer key two, so "s;src" becomes
                // "-s" and "--src".
                string prefix = (key.Length == 1) ? "-" : "--";
                paramList[i] = prefix + key;
            }

            return paramList;
        }

        string GetFileParamOrder()
        {
            // The short -fpo form is checked before --fileparamorder, so it wins when both are
            // present.
            string fpo = mResultArguments[FILEPARAM_ORDER_SHORT];

            if (fpo != null)
                return fpo;

            fpo = mResultArguments[FILEPARAM_ORDER];

            if (fpo != null)
                return fpo;

            return GetDefaultFileParamOder();
        }

        string GetDefaultFileParamOder()
        {
            return string.Format("s{0}d{0}b{0}r", FPO_SEPARATOR);
        }

        StringDictionary mResultArguments = new StringDictionary();
        int mFirstArgumentToProcess = 1;
        bool mbIsDisplayUsage = false;

        static readonly string[] USAGE = new string[] {
            "-?", "--?", "-h", "-help", "--help", "/?", "--usage"
        };

        static readonly ILog mLog = LogManager.GetLogger("SemanticCommandLineArguments");
        const string FILEPARAM_ORDER = "--fileparamorder";
        const string FILEPARAM_ORDER_SHORT = "-fpo";
        const char FPO_SEPARATOR = ';';
    }
}
