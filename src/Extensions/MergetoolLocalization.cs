/*
 * Localized strings for the merge tool, keyed by the Name enum. GetString passes the member's name
 * and the format arguments to a LocalizationTexts table built from MergetoolLocalization.txt. That
 * table is held in a static field, so it is created once per process.
 */
using PlasticGui;

namespace MergetoolGui
{
    public static class MergetoolLocalization
    {
        public enum Name
        {
            ChangedCodeDiffAction,
            CommandLineArgumentRepeated,
            DestinationSelectedError,
            DstArgumentsError,
            FilesTypeNotValid,
            GoToMovedCodeAction,
            InvalidArgumentsTitle,
            MergeResolutionTypeNotValid,
            MergeToolDiffWindowsAreIdentical,
            MergeToolDiffWindowsDoesNotHaveSameEncoding,
            MergeWindowTitle,
            MovedCodeDiffAction,
            None,
            NullReferenceExceptionMessage,
            SilentModeWithoutAutomaticMode,
            SrcArgumentsError,
            UnknownComparisonMethod
        }

        public static string GetString(Name name, params object[] args)
        {
            // name.ToString() yields the member name, such as "MergeWindowTitle", so renaming a
            // member changes the key that is looked up in the text file.
            return mTexts.GetString(name.ToString(), args);
        }

        static readonly LocalizationTexts mTexts = new LocalizationTexts("MergetoolLocalization.txt");
    }
}
