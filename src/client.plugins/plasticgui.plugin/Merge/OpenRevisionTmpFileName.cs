/*
 * Builds a temp-folder path for a revision by inserting the separator and changeset between the
 * file's base name and its extension.
 */
using System.IO;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static partial class OpenRevision
    {
        static string GetTmpFileNameBasedOnRevisionName(string name, RevisionInfo revision)
        {
            // E.g. name "src/Foo.cs" and changeset 42 give Foo, then REVISION_NUMBER_SEPARATOR,
            // then 42, then .cs; directory parts of name are dropped.
            string revName =
                Path.GetFileNameWithoutExtension(name) +
                REVISION_NUMBER_SEPARATOR + revision.Changeset +
                Path.GetExtension(name);

            return Path.Combine(Path.GetTempPath(), revName);
        }
    }
}
