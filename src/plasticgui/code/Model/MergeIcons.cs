/*
 * Holds the diff icons for the Src, SrcBase, BaseDst, Dst and Result panes.
 */
using System.Collections.Generic;

using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class MergeIcons
    {
        public List<DiffIcon> Src { get; set; }
        public List<DiffIcon> SrcBase { get; set; }
        public List<DiffIcon> BaseDst { get; set; }
        public List<DiffIcon> Dst { get; set; }
        public List<DiffIcon> Result { get; set; }

        /// <summary>
        /// Every list starts empty, so callers can add icons without null checks. The setters can
        /// still replace a list, including with null.
        /// </summary>
        public MergeIcons()
        {
            Src = new List<DiffIcon>();
            SrcBase = new List<DiffIcon>();
            BaseDst = new List<DiffIcon>();
            Dst = new List<DiffIcon>();
            Result = new List<DiffIcon>();
        }
    }
}
