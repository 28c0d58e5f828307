/*
 * Turns semantic differences into DiffIcon entries on the left (base) and right (current) lists of
 * a DiffIcons. Deleted declarations go only left and added ones only right. Moved and modified
 * declarations inside the file get a left/right pair that shares one conflict-info object.
 * Out-of-file ones get a single icon on the side whose declaration belongs to the given file.
 * Moved icons take on a matching modification as a Changed flag, and the modified pass skips
 * declarations that also moved, so no declaration gets two icons on one side.
 */
using System.Collections.Generic;

using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace XDiffGui.Semantic
{
    public class DiffIconsGenerator
    {
        /// <summary>
        /// Null when the parameterless constructor is used; GetConflictInfo then returns null for
        /// every difference.
        /// </summary>
        IDiffIconConflictInfoCalculator mConflictInfoCalculator;

        public DiffIconsGenerator()
        {
        }

        public DiffIconsGenerator(
            IDiffIconConflictInfoCalculator conflictInfoCalculator)
        {
            mConflictInfoCalculator = conflictInfoCalculator;
        }

        public void GenerateDiffIconsForDeleted(
            DiffIcons diffIcons,
            List<Difference> differences)
        {
            // A null list throws here, as foreach does on null; an empty list adds nothing.
            foreach (Difference deletedDif in differences)
            {
                diffIcons.Left.Add(new DiffIcon
                {
                    IconType = DiffIconType.Deleted,
                    IconPosition = GetIconPosition(deletedDif.Declaration),
                    DeclarationRange = new DeclarationRange(
                        deletedDif.Declaration.LocationSpan.StartLine,
                        deletedDif.Declaration.LocationSpan.EndLine),
                    ConflictInfo = GetConflictInfo(deletedDif)
                });
            }
        }

        public void GenerateDiffIconsForAdded(
            DiffIcons diffIcons,
            List<Difference> differences)
        {
            foreach (Difference addedDif in differences)
            {
                diffIcons.Right.Add(new DiffIcon
                {
                    IconType = DiffIconType.Added,
                    IconPosition = GetIconPosition(addedDif.Declaration),
                    DeclarationRange = new DeclarationRange(
                        addedDif.Declaration.LocationSpan.StartLine,
                        addedDif.Declaration.LocationSpan.EndLine),
                    ConflictInfo = GetConflictInfo(addedDif)
                });
            }
        }

        public void GenerateDiffIconsForMoved(
            DiffIcons diffIcons,
            List<DiffMoved> moved,
            List<DiffChanged> changed)
        {
            foreach (DiffMoved movedDiff in moved)
            {
                // Computed once and shared by both icons of the pair.
                DiffIconConflictInfo conflictInfo = GetConflictInfo(movedDiff);

                // The left icon sits on the base declaration and its target lines point to the new
                // declaration; the right icon below is the mirror image.
                DiffIcon leftIcon = new DiffIcon
                {
                    IconType = GetDiffIconMovedType(movedDiff.MovedType),
                    IconPosition = GetIconPosition(movedDiff.BaseDeclaration),
                    DeclarationRange = new DeclarationRange(
                        movedDiff.BaseDeclaration.LocationSpan.StartLine,
                        movedDiff.BaseDeclaration.LocationSpan.EndLine),
                    TargetStartLine = movedDiff.Declaration.LocationSpan.StartLine,
                    TargetEndLine = movedDiff.Declaration.LocationSpan.EndLine,
                    BaseDeclaration = movedDiff.BaseDeclaration,
                    Declaration = movedDiff.Declaration,
                    ConflictInfo = conflictInfo
                };

                DiffIcon rightIcon = new DiffIcon
                {
                    IconType = GetDiffIconMovedType(movedDiff.MovedType),
                    IconPosition = GetIconPosition(movedDiff.Declaration),
                    DeclarationRange = new DeclarationRange(
                        movedDiff.Declaration.LocationSpan.StartLine,
                        movedDiff.Declaration.LocationSpan.EndLine),
                    TargetStartLine = movedDiff.BaseDeclaration.LocationSpan.StartLine,
                    TargetEndLine = movedDiff.BaseDeclaration.LocationSpan.EndLine,
                    BaseDeclaration = movedDiff.BaseDeclaration,
                    Declaration = movedDiff.Declaration,
                    ConflictInfo = conflictInfo
                };

                // The match is on the new declaration's Id. Changed is OR-ed onto the moved or
                // renamed flags, so the layout draws both items.
                if (SemanticDiffCalculatorHelper.ContainsDifferenceForDeclaration<DiffChanged>(
                        changed, movedDiff.Declaration.Id))
                {
                    leftIcon.IconType |= DiffIconType.Changed;
                    rightIcon.IconType |= DiffIconType.Changed;
                }

                diffIcons.Left.Add(leftIcon);
                diffIcons.Right.Add(rightIcon);
            }
        }

        public void GenerateDiffIconsForModified(
            DiffIcons diffIcons,
            List<DiffChanged> modified,
            List<DiffMoved> moved)
        {
            foreach (DiffChanged modifiedDiff in modified)
            {
                // Skipped when the moved list holds the same declaration Id. When called with the
                // same lists as GenerateDiffIconsForMoved, as the calculator does, that
                // declaration already has a moved icon with Changed set.
                if (SemanticDiffCalculatorHelper.ContainsDifferenceForDeclaration<DiffMoved>(
                        moved, modifiedDiff.Declaration.Id))
                    continue;

                DiffIconConflictInfo conflictInfo = GetConflictInfo(modifiedDiff);

                diffIcons.Left.Add(new DiffIcon
                {
                    IconType = DiffIconType.Changed,
                    IconPosition = GetIconPosition(modifiedDiff.BaseDeclaration),
                    DeclarationRange = new DeclarationRange(
                        modifiedDiff.BaseDeclaration.LocationSpan.StartLine,
                        modifiedDiff.BaseDeclaration.LocationSpan.EndLine),
                    BaseDeclaration = modifiedDiff.BaseDeclaration,
                    Declaration = modifiedDiff.Declaration,
                    ConflictInfo = conflictInfo
                });

                diffIcons.Right.Add(new DiffIcon
                {
                    IconType = DiffIconType.Changed,
                    IconPosition = GetIconPosition(modifiedDiff.Declaration),
                    DeclarationRange = new DeclarationRange(
                        modifiedDiff.Declaration.LocationSpan.StartLine,
                        modifiedDiff.Declaration.LocationSpan.EndLine),
                    BaseDeclaration = modifiedDiff.BaseDeclaration,
                    Declaration = modifiedDiff.Declaration,
                    ConflictInfo = conflictInfo
                });
            }
        }

        /// <summary>
        /// Each moved difference yields one icon only. It goes left when the base declaration
        /// belongs to this file, otherwise right. The other end is referenced by declaration
        /// (TargetDeclaration or TargetBaseDeclaration) rather than by target lines.
        /// </summary>
        public void GenerateDiffIconsForMovedOutOfFile(
            DiffIcons diffIcons,
            List<DiffMoved> moved,
            List<DiffChanged> changed,
            string fileIdentifier)
        {
            foreach (DiffMoved movedDiff in moved)
            {
                DiffIconConflictInfo conflictInfo = GetConflictInfo(movedDiff);

                // String equality here is an ordinal comparison of the identifiers.
                if (movedDiff.BaseDeclaration.FileIdentifier == fileIdentifier)
                {
                    DiffIcon leftIcon = new DiffIcon
                    {
                        IconType = GetDiffIconMovedType(movedDiff.MovedType),
                        IconPosition = GetIconPosition(movedDiff.BaseDeclaration),
                        DeclarationRange = new DeclarationRange(
                            movedDiff.BaseDeclaration.LocationSpan.StartLine,
                            movedDiff.BaseDeclaration.LocationSpan.EndLine),
                        TargetDeclaration = movedDiff.Declaration,
                        BaseDeclaration = movedDiff.BaseDeclaration,
                        Declaration = movedDiff.Declaration,
                        ConflictInfo = conflictInfo
                    };

                    if (SemanticDiffCalculatorHelper.ContainsDifferenceForDeclaration<DiffChanged>(
                            changed, movedDiff.Declaration.Id))
                        leftIcon.IconType |= DiffIconType.Changed;

                    diffIcons.Left.Add(leftIcon);
                    // Skips the right-side icon, since the new declaration is not in this file.
                    continue;
                }

                DiffIcon rightIcon = new DiffIcon
                {
                    IconType = GetDiffIconMovedType(movedDiff.MovedType),
                    IconPosition = GetIconPosition(movedDiff.Declaration),
                    DeclarationRange = new DeclarationRange(
                        movedDiff.Declaration.LocationSpan.StartLine,
                        movedDiff.Declaration.LocationSpan.EndLine),
                    TargetBaseDeclaration = movedDiff.BaseDeclaration,
                    BaseDeclaration = movedDiff.BaseDeclaration,
                    Declaration = movedDiff.Declaration,
                    ConflictInfo = conflictInfo
                };

                if (SemanticDiffCalculatorHelper.ContainsDifferenceForDeclaration<DiffChanged>(
                        changed, movedDiff.Declaration.Id))
                    rightIcon.IconType |= DiffIconType.Changed;

                diffIcons.Right.Add(rightIcon);
            }
        }

        public void GenerateDiffIconsForModifiedOutOfFile(
            DiffIcons diffIcons,
            List<DiffChanged> modified,
            List<DiffMoved> moved,
            string fileIdentifier)
        {
            foreach (DiffChanged modifiedDiff in modified)
            {
                // Same skip rule as in GenerateDiffIconsForModified, matching on the new
                // declaration's Id.
                if (SemanticDiffCalculatorHelper.ContainsDifferenceForDeclaration<DiffMoved>(
                        moved, modifiedDiff.Declaration.Id))
                    continue;

                DiffIconConflictInfo conflictInfo = GetConflictInfo(modifiedDiff);

                // Same side rule as for out-of-file moves: the base side when the base declaration
                // is in this file, otherwise the current side.
                if (modifiedDiff.BaseDeclaration.FileIdentifier == fileIdentifier)
                {
                    diffIcons.Left.Add(new DiffIcon
                    {
                        IconType = DiffIconType.Changed,
                        IconPosition = GetIconPosition(modifiedDiff.BaseDeclaration),
                        DeclarationRange = new DeclarationRange(
                            modifiedDiff.BaseDeclaration.LocationSpan.StartLine,
                            modifiedDiff.BaseDeclaration.LocationSpan.EndLine),
                        BaseDeclaration = modifiedDiff.BaseDeclaration,
                        Declaration = modifiedDiff.Declaration,
                        ConflictInfo = conflictInfo
                    });
                    continue;
                }

                diffIcons.Right.Add(new DiffIcon
                {
                    IconType = DiffIconType.Changed,
                    IconPosition = GetIconPosition(modifiedDiff.Declaration),
                    DeclarationRange = new DeclarationRange(
                        modifiedDiff.Declaration.LocationSpan.StartLine,
                        modifiedDiff.Declaration.LocationSpan.EndLine),
                    BaseDeclaration = modifiedDiff.BaseDeclaration,
                    Declaration = modifiedDiff.Declaration,
                    ConflictInfo = conflictInfo
                });
            }
        }

        public static IconPosition GetIconPosition(Declaration declaration)
        {
            List<string> lines =
                TextComparer.GetLines(
                    declaration.GetText(),
                    CompareOptions.None);

            int linesToSkip = 0;

            while (linesToSkip < lines.Count &&
                string.IsNullOrWhiteSpace(lines[linesToSkip]))
                linesToSkip++;

            int line = declaration.LocationSpan.StartLine + linesToSkip;
            int column = lines.Count > linesToSkip ?
                lines[linesToSkip].Length - lines[linesToSkip].TrimStart().Length :
                0;

            return new IconPosition(line, column);
        }

        /// <summary>
        /// PositionChanged or ParentChanged map to Moved, and Renamed maps to Renamed; both may be
        /// set. Renamed together with ParentChanged gives Moved|Renamed, which the layout draws as
        /// the moved item alone. No matching flag gives None.
        /// </summary>
        public static DiffIconType GetDiffIconMovedType(MovedType movedType)
        {
            DiffIconType diffIconType = DiffIconType.None;

            if (MovedTypesOperator.ContainsAny(
                movedType, MovedType.PositionChanged | MovedType.ParentChanged))
                diffIconType |= DiffIconType.Moved;

            if (MovedTypesOperator.ContainsAny(movedType, MovedType.Renamed))
                diffIconType |= DiffIconType.Renamed;

            return diffIconType;
        }

        /// <summary>
        /// Returns null without a calculator; otherwise the result comes straight from it.
        /// </summary>
        DiffIconConflictInfo GetConflictInfo(Difference diff)
        {
            if (mConflictInfoCalculator == null)
                return null;

            return mConflictInfoCalculator.GetConflictInfo(diff);
        }
    }
}
