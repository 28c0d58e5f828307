// Stand-in for the vendor's ClangSharp API (Index), handing on to libclang through ClangSharp.Interop.
using System;

using ClangSharp.Interop;

namespace ClangSharp
{
    public class Index : IDisposable
    {
        public Index()
        {
            mIndex = CXIndex.Create(false, false);
        }

        public TranslationUnit CreateTranslationUnit(string path, string[] args)
        {
            CXTranslationUnit translationUnit;
            CXErrorCode result = CXTranslationUnit.TryParse(
                mIndex, path, args, ReadOnlySpan<CXUnsavedFile>.Empty,
                CXTranslationUnit_Flags.CXTranslationUnit_DetailedPreprocessingRecord,
                out translationUnit);

            if (result != CXErrorCode.CXError_Success)
                throw new ClangException(string.Format("Cannot parse {0}: {1}", path, result));

            return new TranslationUnit(translationUnit, path);
        }

        public void Dispose()
        {
            mIndex.Dispose();
        }

        readonly CXIndex mIndex;
    }
}
