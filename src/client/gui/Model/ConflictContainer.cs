/*
 * Groups the conflicts that share one declaration under a header, together with the source and
 * destination differences, and answers whether any of them are resolved or unresolved. Equality is
 * decided by the declaration id of the first conflict's destination difference, while the hash
 * code comes from the header.
 */
using System.Collections.Generic;

using Codice.CM.SemanticMerge;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class ConflictContainer
    {
        public string Header { get; private set; }

        public IList<Conflict> ConflictList { get; private set; }
        public IList<Difference> SourceDiffs { get; private set; }
        public IList<Difference> DestinationDiffs { get; private set; }

        public ConflictContainer(
            string header,
            IList<Conflict> decoratedConflictList,
            IList<Difference> sourceDiffs,
            IList<Difference> destinationDiffs)
        {
            Header = header;
            ConflictList = decoratedConflictList;
            SourceDiffs = sourceDiffs;
            DestinationDiffs = destinationDiffs;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a container, including null, is unequal.
            if (!(obj is ConflictContainer))
                return false;

            ConflictContainer conflict = (ConflictContainer)obj;
            return GetDeclarationId() == conflict.GetDeclarationId();
        }

        public override int GetHashCode()
        {
            return Header.GetHashCode();
        }

        /// <summary>
        /// With a mixed list both this and HasResolvedConflicts return true; with an empty list
        /// both return false.
        /// </summary>
        public bool HasUnsolvedConflicts()
        {
            foreach (Conflict conflict in ConflictList)
            {
                if (!conflict.IsResolved())
                    return true;
            }

            return false;
        }

        public bool HasResolvedConflicts()
        {
            foreach (Conflict conflict in ConflictList)
            {
                if (conflict.IsResolved())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns -1 for an empty list, so two containers without conflicts compare equal.
        /// </summary>
        long GetDeclarationId()
        {
            if (ConflictList.Count > 0)
                return ConflictList[0].DstDiff.Declaration.Id;

            return -1;
        }
    }
}
