/*
 * Turns a DiffIcon and its type flags into what gets drawn: a width, a one-letter label, a color
 * and a list of click actions. Build combines GetWidth, GetText, GetColor and GetActions. Width
 * and actions follow the same rule: a Changed or Moved bit means the icon has actions and uses the
 * wider size. XPos, IsClicked and IsHighlighted are not set by Build.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences;

namespace XDiffGui.Semantic
{
    public class DiffIconDraw
    {
        public float XPos;
        public float Width;
        public ArgbColor Color;
        public string Text;
        public bool IsClicked;
        public bool IsHighlighted;

        public List<DiffIconAction> Actions;
        public bool HasActions { get { return Actions != null && Actions.Count > 0; } }

        /// <summary>
        /// The switch matches single values exactly. A combined flag value such as Changed|Moved
        /// matches no case and returns "?".
        /// </summary>
        public static string GetText(DiffIconType iconType)
        {
            switch (iconType)
            {
                case DiffIconType.Added:
                    return "A";
                case DiffIconType.Changed:
                    return "C";
                case DiffIconType.Deleted:
                    return "D";
                case DiffIconType.Moved:
                    return "M";
                case DiffIconType.Renamed:
                    return "R";
            }
            return "?";
        }

        /// <summary>
        /// Matching is exact, as in GetText, so combined flags fall to UnspecifiedIconTypeColor.
        /// Renamed shares the moved color, and Moved switches to the multi-file variant when the
        /// icon has target declarations.
        /// </summary>
        public static ArgbColor GetColor(DiffIconType iconType, bool isMultiFile)
        {
            switch (iconType)
            {
                case DiffIconType.Added:
                    return ColorConfiguration.Value.AddedColor;
                case DiffIconType.Changed:
                    return ColorConfiguration.Value.ChangedColor;
                case DiffIconType.Deleted:
                    return ColorConfiguration.Value.DeletedColor;
                case DiffIconType.Moved:
                    return isMultiFile ? ColorConfiguration.Value.MultifileMovedColor : ColorConfiguration.Value.MovedColor;
                case DiffIconType.Renamed:
                    return ColorConfiguration.Value.MovedColor;
            }
            return ColorConfiguration.Value.UnspecifiedIconTypeColor;
        }

        internal static DiffIconDraw Build(
            DiffIcon icon,
            DiffIconType iconType,
            string extension, 
            IHeaderPrinter headerPrinter,
            ComparisonMethodTypes comparisonMethod,
            DiffCodeAction.IXDiffLauncher xDiffLauncher,
            IDifferencesNavigator navigator,
            VirtualMappingIndex index)
        {
            // The actions are decided from the iconType argument, while DiffCodeAction takes its
            // label from icon.IconType.
            return new DiffIconDraw() {
                Width = GetWidth(iconType),
                Text = GetText(iconType),
                Color = GetColor(iconType, icon.IsMultiFile),
                Actions = GetActions(icon, iconType, extension, headerPrinter, comparisonMethod, xDiffLauncher, navigator, index)
            };
        }

        /// <summary>
        /// Each flag is tested with a bitwise check, so an icon can get both a diff action and a
        /// go-to action, in that order. When neither bit is set the list is empty and HasActions is
        /// false.
        /// </summary>
        internal static List<DiffIconAction> GetActions(DiffIcon diffIcon, DiffIconType iconType, string extension, IHeaderPrinter headerPrinter, ComparisonMethodTypes comparisonMethod, DiffCodeAction.IXDiffLauncher xDiffLauncher, IDifferencesNavigator navigator, VirtualMappingIndex index)
        {
            List<DiffIconAction> result = new List<DiffIconAction>();

            if (DiffIconTypesOperator.ContainsAny(iconType, DiffIconType.Changed))
            {
                result.Add(new DiffCodeAction(diffIcon.IconType, diffIcon.BaseDeclaration, diffIcon.Declaration, extension, headerPrinter, comparisonMethod, xDiffLauncher));
            }
            if (DiffIconTypesOperator.ContainsAny(iconType, DiffIconType.Moved))
            {
                // The target start line is converted through the virtual mapping index now, and
                // GoToMovedCodeAction later navigates to that converted value.
                result.Add(new GoToMovedCodeAction(navigator, index.GetLineIndex(diffIcon.TargetStartLine)));
            }

            return result;
        }

        /// <summary>
        /// For example, Changed gives 18, Added gives 14 and Changed|Moved gives 18.
        /// </summary>
        internal static int GetWidth(DiffIconType iconType)
        {
            bool hasActions = DiffIconTypesOperator.ContainsAny(iconType, DiffIconType.Changed) ||
                              DiffIconTypesOperator.ContainsAny(iconType, DiffIconType.Moved);

            if (hasActions) return ICON_WITH_ACTIONS_WIDTH;
            return ICON_WIDTH;
        }

        const int ICON_WIDTH = 14;
        const int ICON_WITH_ACTIONS_WIDTH = 18;
    }
}
