/*
 * Gives localized text for the difference categories: GetString uses the enum member's name as the
 * key and passes it, with the arguments, to a text table loaded from XDiffLocalization.txt.
 */
using PlasticGui;

namespace XDiffGui.Semantic
{
    public static class XDiffLocalization
    {
        public enum Name
        {
            AddedCategory,
            ChangedCategory,
            DeletedCategory,
            MovedCategory,
            MultiFileMovedCategory,
            RenamedCategory
        }

        public static string GetString(Name name, params object[] args)
        {
            return mTexts.GetString(name.ToString(), args);
        }

        static readonly LocalizationTexts mTexts = new LocalizationTexts("XDiffLocalization.txt");
    }
}
