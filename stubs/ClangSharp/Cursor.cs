// Stand-in for the vendor's ClangSharp API (Cursor), handing on to libclang's CXCursor.
using System;
using System.Collections.Generic;

using ClangSharp.Interop;

namespace ClangSharp
{
    public class Cursor
    {
        public enum ChildVisitResult
        {
            Break,
            Continue,
            Recurse
        }

        public CursorKind Kind
        {
            get { return (CursorKind)mCursor.Kind; }
        }

        public string Spelling
        {
            get { return mCursor.Spelling.ToString(); }
        }

        public SourceRange Extent
        {
            get { return new SourceRange(mCursor.Extent); }
        }

        public SourceLocation Location
        {
            get { return new SourceLocation(mCursor.Location); }
        }

        public bool IsDefinition
        {
            get { return mCursor.IsDefinition; }
        }

        public Type Type
        {
            get { return new Type(mCursor.Type); }
        }

        public Type ResultType
        {
            get { return new Type(mCursor.ResultType); }
        }

        internal Cursor(CXCursor cursor)
        {
            mCursor = cursor;
        }

        public void VisitChildren(Func<Cursor, Cursor, ChildVisitResult> visitor)
        {
            VisitChildrenUntilBreak(visitor);
        }

        bool VisitChildrenUntilBreak(Func<Cursor, Cursor, ChildVisitResult> visitor)
        {
            List<CXCursor> children = new List<CXCursor>();

            unsafe
            {
                mCursor.VisitChildren(
                    (CXCursor child, CXCursor parent, void* data) =>
                    {
                        children.Add(child);
                        return CXChildVisitResult.CXChildVisit_Continue;
                    },
                    default(CXClientData));
            }

            foreach (CXCursor child in children)
            {
                Cursor childCursor = new Cursor(child);
                ChildVisitResult result = visitor(childCursor, this);

                if (result == ChildVisitResult.Break)
                    return false;

                if (result == ChildVisitResult.Recurse && !childCursor.VisitChildrenUntilBreak(visitor))
                    return false;
            }

            return true;
        }

        readonly CXCursor mCursor;
    }
}
