/*
 * Filters a non-generic sequence of virtual shapes by one ShapeType or by a set of types. It
 * returns a new list that keeps the input order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer.Layout;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    internal static class FindVirtualShape
    {
        internal static List<IVirtualShape> GetShapesOfType(
            IEnumerable shapes, ShapeType shapeType)
        {
            List<IVirtualShape> result = new List<IVirtualShape>();

            // The foreach casts every element to IVirtualShape, so the sequence must hold only
            // such shapes or the cast throws.
            foreach (IVirtualShape virtualShape in shapes)
            {
                if (virtualShape.ShapeType != shapeType)
                    continue;

                result.Add(virtualShape);
            }

            return result;
        }

        internal static List<IVirtualShape> GetShapesOfTypes(
            IEnumerable shapes, HashSet<ShapeType> shapeTypes)
        {
            List<IVirtualShape> result = new List<IVirtualShape>();

            foreach (IVirtualShape virtualShape in shapes)
            {
                if (!shapeTypes.Contains(virtualShape.ShapeType))
                    continue;

                result.Add(virtualShape);
            }

            return result;
        }
    }
}
