// Stand-in for the product's text merge library (Codice.CM.Client.Differences.Merge): the arguments the merge tool was started with.
using System.Text;

namespace Codice.CM.Client.Differences.Merge
{
    public class MergeToolInfo
    {
        public MergeFileInfo Left;
        public MergeFileInfo Right;
        public MergeFileInfo Base;
        public string ResultFile;
        public Encoding ResultEncoding;
        public Encoding UserResultEncoding;
        public ComparisonMethodTypes ComparisonMethod;
        public MergeResolutionType MergeResolutionType;
        public string SyntaxType;
        public bool Automatic;
        public bool SilentMode;
        public bool AutoSave;
        public bool IsTextModeOnlyDiff;
        public bool bSplitConflictBlock;
        public bool DeleteLeftFile;
        public bool DeleteRightFile;
        public string ConflictsReportFile;
        public string MergeInfoOutput;
        public string ExtraInfo;
        public Progress Progress;
    }
}
