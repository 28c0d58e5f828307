/*
 * Creates parsers and manages the lifetime of their external process runners. Every public
 * InitParser overload ends in the private one, which calls InitRunner only when BaseExternalParser
 * reports the parser as external; other parsers are returned unchanged. DisposeParser ends the
 * runner.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class ParserUtils
    {
        public static IParser InitParser(Language language)
        {
            // Null runner info leaves each runner to its defaults; for Java that means the java
            // command chosen by JParserRunner.GetCmd.
            return InitParser(language, null, false);
        }

        public static IParser InitParser(
            Language language,
            ParserRunnerInfo runnerInfo,
            bool isParserLogEnabled)
        {
            IParser parser = ParserFactory.GetParser(language, isParserLogEnabled);

            return InitParser(parser, runnerInfo);
        }

        public static IParser InitParser(IParser parser)
        {
            return InitParser(parser, null);
        }

        public static void DisposeParser(IParser parser)
        {
            // Null parsers and parsers that are not external are skipped, so DisposeParser can be
            // called on any parser.
            if (parser == null)
                return;

            if (!BaseExternalParser.IsExternalParser(parser))
                return;

            (parser as IExternalParser).EndRunner();
        }

        private static IParser InitParser(IParser parser, ParserRunnerInfo runnerInfo)
        {
            if (BaseExternalParser.IsExternalParser(parser))
                (parser as IExternalParser).InitRunner(runnerInfo);

            return parser;
        }
    }
}
