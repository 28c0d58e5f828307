/*
 * Gives each branch explorer shape its identity as a list of Guids, so shapes rebuilt in a new
 * layout can be matched with their earlier versions. Changesets, branches and merge links have a
 * single key, the Guid of their draw info. A label shape has one key per label it shows. Two
 * shapes count as the same when any key of one equals any key of the other.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer;

namespace PlasticGui.WorkspaceWindow.BranchExplorer.Search
{
    public static class VirtualShapeKey
    {
        /// <summary>
        /// Null on either side returns false, so a missing current search result never matches any
        /// shape.
        /// </summary>
        public static bool IsSameShape(IVirtualShape shape1, IVirtualShape shape2)
        {
            if (shape1 == null || shape2 == null)
                return false;

            return ContainsKey(GetKeys(shape1), GetKeys(shape2));
        }

        /// <summary>
        /// Shape types not listed in the switch return null, which the callers here treat as having
        /// no identity.
        /// </summary>
        internal static List<Guid> GetKeys(IVirtualShape shape)
        {
            ObjectDrawInfo objectDrawInfo = shape.DrawInfo;

            switch (shape.ShapeType)
            {
                case ShapeType.Changeset:
                    return new List<Guid>() { GetObjectKey(objectDrawInfo) };
                case ShapeType.Branch:
                    return new List<Guid>() { GetObjectKey(objectDrawInfo) };
                case ShapeType.Label:
                    return GetLabelKeys((LabelDrawInfo)objectDrawInfo);
                case ShapeType.MergeLink:
                    return new List<Guid>() { GetObjectKey(objectDrawInfo) };
            }

            return null;
        }

        /// <summary>
        /// Compares every pair of keys. Label lists are usually short, so the product of the two
        /// lengths stays small; a null list on either side yields false.
        /// </summary>
        static bool ContainsKey(List<Guid> keys1, List<Guid> keys2)
        {
            if (keys1 == null) return false;
            if (keys2 == null) return false;

            foreach (Guid key1 in keys1)
            {
                foreach (Guid key2 in keys2)
                {
                    if (key1 == key2)
                        return true;
                }
            }

            return false;
        }

        static Guid GetObjectKey(ObjectDrawInfo objectDrawInfo)
        {
            return objectDrawInfo.Guid;
        }

        /// <summary>
        /// The order of the keys follows the order of the labels in the draw info.
        /// </summary>
        static List<Guid> GetLabelKeys(LabelDrawInfo labelDrawInfo)
        {
            List<Guid> keys = new List<Guid>();

            foreach (BrExLabel brexLabel in labelDrawInfo.Labels)
                keys.Add(brexLabel.Guid);

            return keys;
        }
    }
}
