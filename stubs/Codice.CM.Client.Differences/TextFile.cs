// Stand-in for the product's text diff library (Codice.CM.Client.Differences): a text file as the lines it is compared by.
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.Common;

namespace Codice.CM.Client.Differences
{
    public class TextFile : IDiffComparable
    {
        public Encoding Encoding;
        public ComparisonMethodTypes ComparisonMethod;

        public TextFile(Encoding encoding)
            : this(ComparisonMethodTypes.RecognizeAll, encoding)
        {
        }

        public TextFile(ComparisonMethodTypes comparisonMethod, Encoding encoding)
        {
            ComparisonMethod = comparisonMethod;
            Encoding = encoding;
        }

        public TextFile(string path, ComparisonMethodTypes comparisonMethod, Encoding encoding)
            : this(comparisonMethod, encoding)
        {
            BinaryReadComplete(path);
        }

        // Reads the whole file, in its encoding (the one it declares when none was given).
        public void BinaryReadComplete(string path)
        {
            if (Encoding == null)
                Encoding = EncodingManager.GetEncoding(path) ?? EncodingManager.DefaultEncoding;
            mLines = DiffContent.SplitLines(File.ReadAllText(path, Encoding));
        }

        public int NumElements { get { return mLines.Count; } }

        public void AddString(string line)
        {
            mLines.Add(line);
        }

        public object GetElement(int index)
        {
            return DiffComparableContent.GetKey(mLines[index], ComparisonMethod);
        }

        public bool Equals(IDiffComparable other)
        {
            TextFile file = other as TextFile;
            return file != null && file.GetContent(0, file.NumElements) == GetContent(0, NumElements);
        }

        public string GetString(int index)
        {
            return mLines[index];
        }

        // The lines from 'from' to 'to' (excluded), numbered from 0.
        public string GetContent(int from, int to)
        {
            StringBuilder result = new StringBuilder();
            for (int i = System.Math.Max(from, 0); i < to && i < mLines.Count; i++)
                result.Append(mLines[i]);
            return result.ToString();
        }

        public void Cancel()
        {
        }

        internal DiffComparableContent ToComparable(ComparisonMethodTypes method)
        {
            return new DiffComparableContent(DiffContent.Build(GetContent(0, mLines.Count)), method);
        }

        List<string> mLines = new List<string>();
    }
}
