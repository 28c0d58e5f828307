/*
 * Converts the GUI ItemContributors into the SemanticMergeSource ItemContributors model, keeping
 * only each contributor's FileInfo. The list overload passes every item, in order, through the
 * single-item overload.
 */
using System.Collections.Generic;

using static Codice.CM.SemanticMerge.SemanticMergeSource;
using ItemContributorsModel = Codice.CM.SemanticMerge.SemanticMergeSource.ItemContributors;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class ItemContributorsAdapter
    {
        public static List<ItemContributorsModel> AdaptToModel(List<ItemContributors> items)
        {
            List<ItemContributorsModel> adaptedItems = new List<ItemContributorsModel>();

            foreach (SemanticMerge.Gui.Model.ItemContributors item in items)
            {
                adaptedItems.Add(AdaptToModel(item));
            }

            return adaptedItems;
        }

        public static ItemContributorsModel AdaptToModel(SemanticMerge.Gui.Model.ItemContributors item)
        {
            // Owner, Branch, Cset, Comment and the result file are not carried over. A null Base,
            // Src or Dst throws when its FileInfo is read.
            ItemContributorsModel result = new ItemContributorsModel();

            result.Base = item.Base.FileInfo;
            result.Src = item.Src.FileInfo;
            result.Dst = item.Dst.FileInfo;

            return result;
        }
    }
}
