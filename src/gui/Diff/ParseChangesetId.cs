/*
 * Reads a changeset number from text, trimming spaces and dropping a leading "cs:" or "vcs:"; for
 * example, " cs:42 " gives 42, while blank or non-numeric text returns false with 0.
 */
namespace PlasticGui.Diff
{
    public static class ParseChangesetId
    {
        public static bool TryParse(string csetText, out long changesetId)
        {
            changesetId = 0;

            if (string.IsNullOrWhiteSpace(csetText))
                return false;

            string id = csetText.Trim();

            if (id.StartsWith("cs:") || id.StartsWith("vcs:"))
            {
                int pos = id.IndexOf(':');
                id = id.Substring(pos + 1);
            }

            return long.TryParse(id, out changesetId);
        }
    }
}
