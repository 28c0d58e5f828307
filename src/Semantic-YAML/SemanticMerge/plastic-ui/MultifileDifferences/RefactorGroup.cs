/*
 * Collects the ids of items that cross-file moves link together, along with the language of the
 * diff that produced them.
 */
using System.Collections.Generic;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.MultiFile
{
    public class RefactorGroup
    {
        public Language Language;

        public List<long> ItemIds
        {
            // The live list is returned, and callers add ids to it directly.
            get { return mItemIds; }
        }

        public RefactorGroup()
        {
            mItemIds = new List<long>();
        }

        List<long> mItemIds;
    }
}
