/*
 * Data holders: ParserRunnerInfo gives the program and arguments used to start a parser runner,
 * and ParserStats holds code length and declaration counts, including unknown ones. Both are
 * read-only after construction.
 */
namespace Codice.CM.SemanticMerge
{
    public class ParserRunnerInfo
    {
        public string VirtualMachine { get; private set; }
        public string Command { get; private set; }

        public ParserRunnerInfo(
            string virtualMachine, string command)
        {
            VirtualMachine = virtualMachine;
            Command = command;
        }

        /// <summary>
        /// ToolCommandParser splits the line into program and arguments; the program becomes
        /// VirtualMachine and the arguments become Command.
        /// </summary>
        public static ParserRunnerInfo FromConfigurationLine(
            string configurationLine)
        {
            var command = ToolCommandParser.GetToolCommand(configurationLine);
            return new ParserRunnerInfo(command.Program, command.Arguments);
        }
    }

    public class ParserStats
    {
        public int DeclarationsCount { get; private set; }
        public int UnknownDeclarationsCount { get; private set; }

        public int CodeLength { get; private set; }
        public int UnknownCodeLength { get; private set; }

        /// <summary>
        /// Only code in this assembly can build stats; outside code only reads them.
        /// </summary>
        internal ParserStats(
            int codeLength, int unknownCodeLength,
            int declarationsCount, int unknownDeclarationsCount)
        {
            CodeLength = codeLength;
            UnknownCodeLength = unknownCodeLength;
            DeclarationsCount = declarationsCount;
            UnknownDeclarationsCount = unknownDeclarationsCount;
        }
    }
}
