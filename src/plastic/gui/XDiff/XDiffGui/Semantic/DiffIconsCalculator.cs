/*
 * Builds every icon for one file's semantic diff by running one DiffIconsGenerator over each
 * category of difference, all into the same DiffIcons. Moved and modified differences are first
 * split into inside-file and outside-file lists. Each generator call also gets the other
 * category's list of the same scope. This way a declaration that is both moved and modified gets
 * one combined icon per side, not two.
 */
using System.Collections.Generic;

using Codice.CM.SemanticMerge;

namespace XDiffGui.Semantic
{
    /// <summary>
    /// Calculator of diff icons attached to positions of code extracted from a
    /// diff.
    /// </summary>
    public static class DiffIconsCalculator
    {
        /// <summary>
        /// Calculates the diff icons for a diff.
        /// </summary>
        public static DiffIcons CalculateDiffIcons(
            DiffResult differences,
            string fileIdentifier)
        {
            // Filled by each generator call below in turn: left holds base-side icons and right
            // holds current-side icons.
            DiffIcons diffIcons = new DiffIcons();

            // Created without a conflict calculator, so every icon built here has a null
            // ConflictInfo.
            DiffIconsGenerator generator = new DiffIconsGenerator();

            generator.GenerateDiffIconsForDeleted(
                diffIcons, 
                differences.Deleted);

            generator.GenerateDiffIconsForAdded(
                diffIcons,
                SemanticDiffCalculatorHelper.GetTopLevelAdded(differences.Added));

            List<DiffMoved> movedInsideFile;
            List<DiffMoved> movedOutsideFile;
            SemanticDiffCalculatorHelper.GetInsideOutsideFileDifferences<DiffMoved>(
                differences.Moved, out movedInsideFile, out movedOutsideFile);

            List<DiffChanged> modifiedInsideFile;
            List<DiffChanged> modifiedOutsideFile;
            SemanticDiffCalculatorHelper.GetInsideOutsideFileDifferences<DiffChanged>(
                differences.Modified, out modifiedInsideFile, out modifiedOutsideFile);

            // Receives the modified list so that a moved declaration that also changed carries the
            // Changed flag.
            generator.GenerateDiffIconsForMoved(
                diffIcons,
                movedInsideFile,
                modifiedInsideFile);

            // The file identifier lets the generator choose, for each difference, the side whose
            // declaration lies in this file.
            generator.GenerateDiffIconsForMovedOutOfFile(
                diffIcons,
                movedOutsideFile,
                modifiedOutsideFile,
                fileIdentifier);

            // Receives the moved list so it skips declarations already shown as moved-and-changed
            // above.
            generator.GenerateDiffIconsForModified(
                diffIcons,
                modifiedInsideFile,
                movedInsideFile);

            generator.GenerateDiffIconsForModifiedOutOfFile(
                diffIcons,
                modifiedOutsideFile,
                movedOutsideFile,
                fileIdentifier);

            return diffIcons;
        }
    }
}
