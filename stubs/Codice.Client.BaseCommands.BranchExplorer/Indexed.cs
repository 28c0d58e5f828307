// Stand-in for Indexed of the client core (Codice.Client.BaseCommands.BranchExplorer), which is not part of this project.
using System;
using System.Collections.Generic;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class Indexed<T>
    {
        public static Indexed<T> FromSortedList(SortedList<Guid, T> items)
        {
            Indexed<T> result = new Indexed<T>();
            result.Items = items;
            return result;
        }

        public SortedList<Guid, T> Items;
    }
}
