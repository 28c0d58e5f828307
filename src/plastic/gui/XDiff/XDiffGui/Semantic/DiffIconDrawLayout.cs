/*
 * Lays out diff icons in rows, one row per source line, with every row centered in one shared
 * column width. CalculateLayout first finds the widest row and adds a margin on each side. It then
 * builds one DiffIconDraw for each flag set on an icon, in a fixed order: added, deleted, changed,
 * renamed, moved. The X position advances by each item's width plus the separation.
 * CalculateLineWidth measures rows with the same flag checks and order, so measured and drawn rows
 * agree.
 */
using System.Collections.Generic;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge;
using Codice.Tree;
using System;

namespace XDiffGui.Semantic
{
    public static class DiffIconDrawLayout
    {
        /// <summary>
        /// Returns the rows keyed by icon line and gives the column width through totalWidth. An
        /// empty icon list yields an empty dictionary and a width of twice the margin.
        /// </summary>
        public static Dictionary<int, List<DiffIconDraw>> CalculateLayout(
            List<DiffIcon> icons,
            DiffIconsData iconsData,
            DiffCodeAction.IXDiffLauncher xDiffLauncher,
            IDifferencesNavigator navigator,
            List<int> mapping,
            int margin,
            int iconsSeparation,
            out int totalWidth)
        {
            // The width is computed before the loop because each row's starting X is centered
            // against it.
            totalWidth = CalculateTotalWidth(icons, margin, iconsSeparation);

            // One index is built from the mapping and handed to every DiffIconDraw built below.
            VirtualMappingIndex mappingIndex = new VirtualMappingIndex(mapping);

            Dictionary<int, List<DiffIconDraw>> result =
                new Dictionary<int, List<DiffIconDraw>>();

            // The language and its header printer are resolved once from the file extension and
            // shared by all icons.
            Language language = LanguageGetter.GetLanguage(iconsData.Extension);

            IHeaderPrinter headerPrinter =
                HeaderPrinterFactory.CreateHeaderPrinter(language);

            foreach (DiffIcon icon in icons)
            {
                List<DiffIconDraw> drawLine = new List<DiffIconDraw>();

                float lineWidth = CalculateLineWidth(icon, iconsSeparation);

                // Centers the row: with totalWidth 60 and lineWidth 36, itemX starts at 12. The
                // division is done in float, so an odd difference gives a half position such as
                // 12.5.
                float itemX = (totalWidth - lineWidth) / 2;

                // These checks must keep the same order and conditions as CalculateLineWidth. The
                // row fills lineWidth when each built item's Width matches DiffIconDraw.GetWidth
                // for its type.
                if (IsEnabled(icon.IconType, DiffIconType.Added))
                {
                    DiffIconDraw diffIconDraw = DiffIconDraw.Build(
                        icon,
                        DiffIconType.Added,
                        iconsData.Extension,
                        headerPrinter,
                        iconsData.ComparisonMethod,
                        xDiffLauncher,
                        navigator,
                        mappingIndex);

                    diffIconDraw.XPos = itemX;
                    drawLine.Add(diffIconDraw);
                    // A separation is added after the last item too, but itemX is not read again
                    // after the row ends.
                    itemX += diffIconDraw.Width + iconsSeparation;
                }

                if (IsEnabled(icon.IconType, DiffIconType.Deleted))
                {
                    DiffIconDraw diffIconDraw = DiffIconDraw.Build(
                        icon,
                        DiffIconType.Deleted,
                        iconsData.Extension,
                        headerPrinter,
                        iconsData.ComparisonMethod,
                        xDiffLauncher,
                        navigator,
                        mappingIndex);

                    diffIconDraw.XPos = itemX;
                    drawLine.Add(diffIconDraw);
                    itemX += diffIconDraw.Width + iconsSeparation;
                }

                if (IsEnabled(icon.IconType, DiffIconType.Changed))
                {
                    DiffIconDraw diffIconDraw = DiffIconDraw.Build(
                        icon,
                        DiffIconType.Changed,
                        iconsData.Extension,
                        headerPrinter,
                        iconsData.ComparisonMethod,
                        xDiffLauncher,
                        navigator,
                        mappingIndex);

                    diffIconDraw.XPos = itemX;
                    drawLine.Add(diffIconDraw);
                    itemX += diffIconDraw.Width + iconsSeparation;
                }

                // Renamed is drawn only when Moved is absent, so an icon that is both renamed and
                // moved shows just the moved item.
                if (IsEnabled(icon.IconType, DiffIconType.Renamed) &&
                    !IsEnabled(icon.IconType, DiffIconType.Moved))
                {
                    DiffIconDraw diffIconDraw = DiffIconDraw.Build(
                        icon,
                        DiffIconType.Renamed,
                        iconsData.Extension,
                        headerPrinter,
                        iconsData.ComparisonMethod,
                        xDiffLauncher,
                        navigator,
                        mappingIndex);

                    diffIconDraw.XPos = itemX;
                    drawLine.Add(diffIconDraw);
                    itemX += diffIconDraw.Width + iconsSeparation;
                }

                if (IsEnabled(icon.IconType, DiffIconType.Moved))
                {
                    DiffIconDraw diffIconDraw = DiffIconDraw.Build(
                        icon,
                        DiffIconType.Moved,
                        iconsData.Extension,
                        headerPrinter,
                        iconsData.ComparisonMethod,
                        xDiffLauncher,
                        navigator,
                        mappingIndex);

                    diffIconDraw.XPos = itemX;
                    drawLine.Add(diffIconDraw);
                    itemX += diffIconDraw.Width + iconsSeparation;
                }

                // Rows are keyed by line, so a later icon on the same line replaces the earlier
                // row.
                result[icon.IconPosition.Line] = drawLine;
            }

            return result;
        }

        /// <summary>
        /// Returns the widest row plus a margin on each side. Rows of 20 and 36 with a margin of 4
        /// give 36 + 8 = 44.
        /// </summary>
        static int CalculateTotalWidth(
            List<DiffIcon> icons,
            int margin,
            int iconsSeparation)
        {
            int width = 0;

            foreach (DiffIcon icon in icons)
            {
                int lineWidth = CalculateLineWidth(icon, iconsSeparation);

                if (lineWidth > width)
                    width = lineWidth;
            }

            return width + (2 * margin);
        }

        /// <summary>
        /// Adds width plus separation for each enabled flag, then removes one trailing separation.
        /// For Added and Changed with widths 16 and a separation of 4, the sum is 20 + 20 - 4 = 36.
        /// With no flag set, the result is minus the separation.
        /// </summary>
        static int CalculateLineWidth(
            DiffIcon icon,
            int iconsSeparation)
        {
            int width = 0;

            if (IsEnabled(icon.IconType, DiffIconType.Added))
            {
                width += DiffIconDraw.GetWidth(DiffIconType.Added) +
                    iconsSeparation;
            }

            if (IsEnabled(icon.IconType, DiffIconType.Deleted))
            {
                width += DiffIconDraw.GetWidth(DiffIconType.Deleted) +
                    iconsSeparation;
            }

            if (IsEnabled(icon.IconType, DiffIconType.Changed))
            {
                width += DiffIconDraw.GetWidth(DiffIconType.Changed) +
                    iconsSeparation;
            }

            // Uses the same renamed-versus-moved rule as the layout loop, so measured and drawn
            // widths agree.
            if (IsEnabled(icon.IconType, DiffIconType.Renamed) &&
                !IsEnabled(icon.IconType, DiffIconType.Moved))
            {
                width += DiffIconDraw.GetWidth(DiffIconType.Renamed) +
                    iconsSeparation;
            }

            if (IsEnabled(icon.IconType, DiffIconType.Moved))
            {
                width += DiffIconDraw.GetWidth(DiffIconType.Moved) +
                    iconsSeparation;
            }

            return width - iconsSeparation;
        }

        /// <summary>
        /// True when type shares any flag with matchTo. Callers pass a single flag, so this tests
        /// that one flag.
        /// </summary>
        static bool IsEnabled(DiffIconType type, DiffIconType matchTo)
        {
            return DiffIconTypesOperator.ContainsAny(type, matchTo);
        }
    }
}
