/*
 * Caches semantic parsers in one shared instance so that each is created once and reused. Built-in
 * languages are cached by language. External parsers are cached by their configuration line from
 * externalparsers.conf, which is looked up by file extension. Unsupported languages and extensions
 * with no configured line get null. Closing the external parsers ends the runner of every cached
 * external parser and empties both caches, so the next request creates parsers anew.
 */
using System.Collections.Generic;

using Codice.Utils;

namespace Codice.CM.SemanticMerge
{
    public class SemanticParserCache
    {
        public static IParser GetSemanticParser(LanguageInfo languageInfo)
        {
            return Get().DoGetSemanticParser(languageInfo);
        }

        public static void CloseExternalParsers()
        {
            Get().DoCloseExternalParsers();
        }

        /// <summary>
        /// Ends the runners before clearing each dictionary so that no cached external parser is
        /// dropped while its runner is still going. Each dictionary is locked while it is
        /// processed.
        /// </summary>
        void DoCloseExternalParsers()
        {
            lock (mSemanticParsers)
            {
                EndExternalParserRunner(mSemanticParsers.Values);
                mSemanticParsers.Clear();
            }

            lock (mSemanticExternalParsers)
            {
                EndExternalParserRunner(mSemanticExternalParsers.Values);
                mSemanticExternalParsers.Clear();
            }
        }

        static void EndExternalParserRunner(IEnumerable<IParser> parsers)
        {
            foreach (IParser parser in parsers)
            {
                // Only parsers that implement IExternalParser have a runner to end. Any other
                // parser is skipped.
                if (!(parser is IExternalParser externalParser))
                    continue;

                externalParser.EndRunner();
            }
        }


        public static string GetParserPath(string extension)
        {
            // The configuration entry for the extension, with surrounding whitespace trimmed, is
            // both the cache key and the text parsed into runner info.
            return ConfigurationManager.GetEntry(EXTERNAL_PARSERS_CONF, extension).Trim();
        }

        IParser DoGetSemanticParser(LanguageInfo languageInfo)
        {
            if (languageInfo.Language == Codice.Tree.Language.Unsupported)
                return null;

            if (languageInfo.Language == Codice.Tree.Language.External)
                return GetExternalParser(languageInfo.Extension);

            return GetNativelySupportedParser(languageInfo.Language);
        }

        IParser GetExternalParser(string extension)
        {
            // The lookup, creation and insertion all happen under one lock, so concurrent callers
            // for the same extension get a single parser.
            lock (mSemanticExternalParsers)
            {
                string parserData = GetParserPath(extension);
                // An extension with no configured line yields null and nothing is cached.
                if (string.IsNullOrEmpty(parserData))
                    return null;

                if (mSemanticExternalParsers.TryGetValue(parserData, out IParser result))
                    return result;

                ParserRunnerInfo pri = ParserRunnerInfo.FromConfigurationLine(parserData);

                result = ParserUtils.InitParser(Codice.Tree.Language.External, pri, false);

                mSemanticExternalParsers.Add(parserData, result);

                return result;
            }
        }

        IParser GetNativelySupportedParser(Codice.Tree.Language language)
        {
            lock (mSemanticParsers)
            {
                if (mSemanticParsers.TryGetValue(language, out IParser result))
                    return result;

                result = ParserUtils.InitParser(language);
                mSemanticParsers.Add(language, result);

                return result;
            }
        }

        /// <summary>
        /// Built-in parsers, keyed by language and created on first request.
        /// </summary>
        Dictionary<Codice.Tree.Language, IParser> mSemanticParsers =
            new Dictionary<Codice.Tree.Language, IParser>();

        /// <summary>
        /// External parsers, keyed by the trimmed configuration line. Two extensions that map to
        /// the same line share one parser.
        /// </summary>
        Dictionary<string, IParser> mSemanticExternalParsers =
            new Dictionary<string, IParser>();

        SemanticParserCache()
        {
        }

        /// <summary>
        /// Creates the single instance on first use. The constructor is private, so this is the
        /// only way to get one.
        /// </summary>
        static SemanticParserCache Get()
        {
            if (mInstance == null)
                mInstance = new SemanticParserCache();
            return mInstance;
        }


        static SemanticParserCache mInstance = null;
        const string EXTERNAL_PARSERS_CONF = "externalparsers.conf";
    }
}
