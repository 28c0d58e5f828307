/*
 * Sorts changes into the buckets of a CategorizedChanges, testing categories in the order added,
 * deleted, modified, moved.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class GetCategorizedChanges
    {
        public static CategorizedChanges ForChanges(
            List<ChangeInfo> changes)
        {
            var result = new CategorizedChanges();

            // Only the first matching category gets the change. A change that is both deleted and
            // moved ends up in Deleted alone, and a change matching no category is left out of
            // every list.
            foreach (ChangeInfo change in changes)
            {
                if (ChangeTypesClassifier.IsInAddedCategory(change.ChangeTypes))
                {
                    result.Added.Add(change);
                    continue;
                }

                if (ChangeTypesClassifier.IsInDeletedCategory(change.ChangeTypes))
                {
                    result.Deleted.Add(change);
                    continue;
                }

                if (ChangeTypesClassifier.IsInModifiedCategory(change.ChangeTypes))
                {
                    result.Changed.Add(change);
                    continue;
                }

                if (ChangeTypesClassifier.IsInMovedCategory(change.ChangeTypes))
                {
                    result.Moved.Add(change);
                    continue;
                }
            }

            return result;
        }
    }
}
