/*
 * Wraps a piece of code text as a sequence of words for the diff engine's IDiffComparable
 * interface. The text is split once in the constructor, and the words are then served by index.
 * Equality is decided by the full text, not by the word list.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge
{
    internal class BodyDiffComparableProxy : IDiffComparable
    {
        internal BodyDiffComparableProxy(string body)
        {
            mText = body;
            // Elements are built once here. For example, "return a.b(c);" splits into return, a, b
            // and c, with separators and empty pieces dropped.
            mElements = BuildElements(body);
        }

        public int NumElements
        {
            get
            {
                return mElements.Count;
            }
        }

        public object GetElement(int index)
        {
            return mElements[index];
        }

        public IList<string> GetElements()
        {
            return mElements;
        }

        public bool Equals(IDiffComparable file)
        {
            if (this == file)
                return true;

            BodyDiffComparableProxy another = file as BodyDiffComparableProxy;

            if (another == null)
                return false;

            // Two proxies are equal only when their whole texts match exactly, so texts that
            // differ only in spacing are not equal even when their word lists are.
            return mText == another.mText;
        }

        IList<string> BuildElements(string body)
        {
            // Null or empty text gives zero elements instead of reaching Split.
            if (string.IsNullOrEmpty(body))
                return new List<string>(0);

            return body.Split(WORD_SEPARATOR_CHARS,
                StringSplitOptions.RemoveEmptyEntries);
        }

        string mText;
        IList<string> mElements;

        /// <summary>
        /// NodeModificationMeasurer.CountWords uses the same separators, so its word counts match
        /// the elements diffed here.
        /// </summary>
        internal static readonly char[] WORD_SEPARATOR_CHARS = 
            new char[]{' ', '\r', '\n', '(', ')', ';', '\t', '.', '\r', '\n', '{', '}', ';', ','};
    }
}
