using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public abstract class BaseFormatter : IFormatter
    {
        public string Format(string code)
        {
            // Null and empty input are returned unchanged.
            if (string.IsNullOrEmpty(code))
                return code;

            // The body mark is turned into a line comment first so the formatter parses it as a
            // comment, not code. The last step strips that comment prefix again.
            code = CommentBodyMark(code);
            code = FormatCode(code);
            return UncommentBodyMark(code);
        }

        public abstract string FormatDocument(string code);

        protected abstract string GetCommentLineMark();
        protected abstract string FormatCode(string code);

        string CommentBodyMark(string code)
        {
            return code.Replace(
                ContainerDeclaration.GetBodyMark(),
                GetCommentLineMark() + ContainerDeclaration.GetBodyMark());
        }

        string UncommentBodyMark(string code)
        {
            return code.Replace(
                GetCommentLineMark() + ContainerDeclaration.GetBodyMark(),
                ContainerDeclaration.GetBodyMark());
        }
    }
}
