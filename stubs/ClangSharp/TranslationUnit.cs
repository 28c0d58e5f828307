// Stand-in for the vendor's ClangSharp API (TranslationUnit), handing on to libclang's CXTranslationUnit.
using System;
using System.Collections.Generic;
using System.Text;

using ClangSharp.Interop;

namespace ClangSharp
{
    /// <summary>
    /// Keeps the file's bytes, read from disk, beside libclang's unit: AsciiSource decodes them as
    /// Latin-1 and GetText as UTF-8, and token spellings are cut from these bytes by libclang byte
    /// offsets. GetComments caches its list on the first call, so later UpdateAsciiSource edits do
    /// not change it.
    /// </summary>
    public class TranslationUnit : IDisposable
    {
        public string AsciiSource { get; private set; }

        public Cursor Cursor
        {
            get { return new Cursor(mTranslationUnit.Cursor); }
        }

        public SourceLocation End
        {
            get { return Cursor.Extent.End; }
        }

        internal TranslationUnit(CXTranslationUnit translationUnit, string path)
        {
            mTranslationUnit = translationUnit;
            mSource = System.IO.File.ReadAllBytes(path);
            AsciiSource = Encoding.Latin1.GetString(mSource);
        }

        public File GetFile(string path)
        {
            return new File(mTranslationUnit.GetFile(path));
        }

        public string GetText(int offset)
        {
            return GetText(offset, mSource.Length - offset);
        }

        public string GetText(int offset, int length)
        {
            return Encoding.UTF8.GetString(mSource, offset, length);
        }

        public void UpdateAsciiSource(Func<string, string> update)
        {
            AsciiSource = update(AsciiSource);
            mSource = Encoding.Latin1.GetBytes(AsciiSource);
        }

        public void GetCharLocations(int offset, out int line, out int column, out int position)
        {
            line = 0;
            int lineStart = 0;

            for (int i = 0; i < offset && i < AsciiSource.Length; i++)
            {
                if (AsciiSource[i] != '\n')
                    continue;

                line++;
                lineStart = i + 1;
            }

            column = Math.Max(0, offset - lineStart);
            position = offset;
        }

        public IEnumerable<Token> Tokenize()
        {
            Span<CXToken> tokens = mTranslationUnit.Tokenize(mTranslationUnit.Cursor.Extent);
            List<Token> result = new List<Token>(tokens.Length);

            foreach (CXToken token in tokens)
            {
                SourceRange extent = new SourceRange(token.GetExtent(mTranslationUnit));

                result.Add(new Token(
                    GetText(extent.Start.Offset, extent.End.Offset - extent.Start.Offset),
                    (TokenKind)token.Kind,
                    extent));
            }

            mTranslationUnit.DisposeTokens(tokens);
            return result;
        }

        public IList<Comment> GetComments()
        {
            if (mComments != null)
                return mComments;

            mComments = new List<Comment>();

            foreach (Token token in Tokenize())
            {
                if (token.Kind == TokenKind.Comment)
                    mComments.Add(new Comment(token.Extent));
            }

            return mComments;
        }

        public void Dispose()
        {
            mTranslationUnit.Dispose();
        }

        readonly CXTranslationUnit mTranslationUnit;
        byte[] mSource;
        List<Comment> mComments;
    }
}
