/*
 * Contract for a runner set up from ParserRunnerInfo, sent files with an encoding and a descriptor
 * file path, reporting each send as a bool, then ended.
 */
using System.Text;

namespace Codice.CM.SemanticMerge
{
    public interface IParserRunner
    {
        void SetDefaultRunnerInfo(ParserRunnerInfo runnerInfo);
        void Init(ParserRunnerInfo runnerInfo);
        bool SendFileToParse(string codeFile, Encoding encoding, string descriptorFile);
        void End();
    }
}
