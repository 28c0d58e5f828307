/*
 * Declares a parser's runner lifecycle, InitRunner and EndRunner, alongside Parse overloads that
 * build a TreeNode from code using either an encoding or a file descriptor. Descriptors are
 * obtained from a code file or read from a descriptor file.
 */
using System.Text;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public interface IExternalParser
    {
        void InitRunner(ParserRunnerInfo runnerInfo);
        void EndRunner();
        TreeNode Parse(string code, Encoding encoding);
        TreeNode Parse(string code, FileDescriptor descriptor);
        FileDescriptor ObtainDescriptorFromFile(string codeFile, Encoding encoding);
        FileDescriptor ReadDescriptorFromFile(string descriptorFile);
    }
}
