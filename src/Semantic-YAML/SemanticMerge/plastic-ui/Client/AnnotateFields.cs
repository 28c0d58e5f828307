/*
 * Flag set of annotate fields; each is one bit, so the values 1 through 128 combine freely.
 */
using System;

namespace Codice.CM.Client.Gui
{
    [Flags]
    public enum AnnotateFields
    {
        None = 0,
        Author = 1,
        Changeset = 2,
        ChangesetDate = 4,
        Date = 8,
        Age = 16,
        Branch = 32,
        Task = 64,
        ChangedInMerge = 128
    }
}
