/*
 * Indexes branch explorer shapes by their VirtualShapeKey Guids so a shape from one layout can be
 * looked up in another by identity instead of by reference. The constructor builds a Guid-to-shape
 * dictionary once. Contains and GetShape then compute the keys of the shape they are given and
 * probe the dictionary with each key in turn. A label shape carrying several labels is indexed
 * under every label Guid, so matching any one of them finds it.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer;

namespace PlasticGui.WorkspaceWindow.BranchExplorer.Search
{
    public class IndexedVirtualShapes
    {
        public IndexedVirtualShapes(IEnumerable<IVirtualShape> virtualShapes)
        {
            CreateIndex(virtualShapes);
        }

        /// <summary>
        /// Returns false for null, and for shape types that VirtualShapeKey gives no keys.
        /// </summary>
        public bool Contains(IVirtualShape shape)
        {
            if (shape == null)
                return false;

            List<Guid> keys = VirtualShapeKey.GetKeys(shape);

            if (keys == null)
                return false;

            return ContainsKey(keys);
        }

        /// <summary>
        /// Returns the indexed shape that shares a key with the given one, not the argument itself.
        /// This is how a shape from an earlier layout is mapped onto its counterpart.
        /// </summary>
        public IVirtualShape GetShape(IVirtualShape shape)
        {
            if (shape == null)
                return null;

            List<Guid> keys = VirtualShapeKey.GetKeys(shape);

            if (keys == null)
                return null;

            IVirtualShape result;
            if (TryGetShape(keys, out result))
                return result;

            return null;
        }

        public bool HasShapes()
        {
            return mIndexedShapes.Count > 0;
        }

        void CreateIndex(IEnumerable<IVirtualShape> virtualShapes)
        {
            foreach (IVirtualShape virtualShape in virtualShapes)
            {
                // Assignment through the indexer means that when two shapes share a key, the later
                // one replaces the earlier one instead of throwing on a duplicate key.
                foreach (Guid id in VirtualShapeKey.GetKeys(virtualShape))
                    mIndexedShapes[id] = virtualShape;
            }
        }

        /// <summary>
        /// Probes keys in list order, ignores Guid.Empty keys, and stops at the first key found in
        /// the index.
        /// </summary>
        bool TryGetShape(List<Guid> keys, out IVirtualShape result)
        {
            result = null;

            foreach (Guid id in keys)
            {
                if (id == Guid.Empty)
                    continue;

                if (mIndexedShapes.TryGetValue(id, out result))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same probing rule as TryGetShape, but reports only whether any key is
        /// present.
        /// </summary>
        bool ContainsKey(List<Guid> keys)
        {
            foreach (Guid id in keys)
            {
                if (id == Guid.Empty)
                    continue;

                if (mIndexedShapes.ContainsKey(id))
                    return true;
            }

            return false;
        }

        Dictionary<Guid, IVirtualShape> mIndexedShapes = new Dictionary<Guid, IVirtualShape>();
    }
}
