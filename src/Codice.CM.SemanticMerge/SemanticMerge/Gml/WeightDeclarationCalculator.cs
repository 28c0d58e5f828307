/*
 * Computes a WeightDeclaration for a pair of declarations of the same kind, a base one and
 * another, where each of its twelve positional values is a fixed weight for one part of the
 * declaration. Each per-kind method chooses which parts apply: some slots get constants such as
 * TYPE_WEIGHT, some come from helpers, and parts the kind lacks get zero. The list and string
 * helpers follow one rule: a part earns its full weight when it is present in either declaration
 * and zero when it is absent from both, so the result reflects what exists rather than how much it
 * changed. Body weight is graded by the element count the injected measurer reports, and parameter
 * weight by the count ListComparer returns.
 */
using Codice.CM.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using Codice.Tree;
namespace Codice.CM.SemanticMerge
{
    internal class WeightDeclarationCalculator
    {
        /// <summary>
        /// The measurer is kept for the calculator's lifetime and is used only when a body weight
        /// has to be computed.
        /// </summary>
        internal WeightDeclarationCalculator(WeightDeclarationModificationMeasurer declarationModificationMeasurer)
        {
            mDeclarationModificationMeasurer = declarationModificationMeasurer;
        }

        /// <summary>
        /// Using declarations are weighed only by attributes and comments, so two using
        /// declarations with none of these get all-zero weights.
        /// </summary>
        internal WeightDeclaration GetUsingTotalWeight(
            UsingDeclaration baseDeclaration,
            UsingDeclaration declaration)
        {
            return new WeightDeclaration(
                0, 0, 0, 0, 0, 0, 0,
                GetAttributesTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                0, 0);
        }

        /// <summary>
        /// The second slot is always TYPE_WEIGHT (20), whatever the two types contain; modifiers
        /// and inheritance count only when either side has them.
        /// </summary>
        internal WeightDeclaration GetTypeTotalWeight(
            TypeDeclaration baseDeclaration,
            TypeDeclaration declaration)
        {
            return new WeightDeclaration(
                0, TYPE_WEIGHT, 0, 0,
                GetModifiersTotalWeight(baseDeclaration, declaration),
                GetInheritanceTotalWeight(baseDeclaration, declaration),
                0,
                GetAttributesTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                0, 0);
        }

        /// <summary>
        /// Here the type slot depends on presence: an enum with no type string on either side gets
        /// 0 there, otherwise 20. The body slot is graded by size.
        /// </summary>
        internal WeightDeclaration GetEnumTotalWeight(
            EnumDeclaration baseDeclaration,
            EnumDeclaration declaration)
        {
            return new WeightDeclaration(
                0, 0,
                GetOptionalTypeTotalWeight(baseDeclaration, declaration),
                0, 
                GetModifiersTotalWeight(baseDeclaration, declaration),
                0, 0,
                GetAttributesTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                GetBodyTotalWeight(baseDeclaration, declaration), 0);
        }

        /// <summary>
        /// Properties get a fixed TYPE_WEIGHT in the third slot plus a size-graded body weight.
        /// </summary>
        internal WeightDeclaration GetPropertyTotalWeight(
            PropertyDeclaration baseDeclaration,
            PropertyDeclaration declaration)
        {
            return new WeightDeclaration(
                0, 0, TYPE_WEIGHT, 0,
                GetModifiersTotalWeight(baseDeclaration, declaration),
                0, 0,
                GetAttributesTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                GetBodyTotalWeight(baseDeclaration, declaration),
                0);
        }

        /// <summary>
        /// Options are weighed only by their trailing and leading comments, so the total across
        /// slots is at most 20.
        /// </summary>
        internal WeightDeclaration GetOptionTotalWeight(
            OptionDeclaration baseDeclaration,
            OptionDeclaration declaration)
        {
            return new WeightDeclaration(
                0, 0, 0, 0,
                0, 0, 0, 0,
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                0, 0);
        }

        /// <summary>
        /// Namespaces add attribute weight to comment weight; no body weight is computed, whatever
        /// the namespace holds.
        /// </summary>
        internal WeightDeclaration GetNamespaceTotalWeight(
            NamespaceDeclaration baseDeclaration,
            NamespaceDeclaration declaration)
        {
            return new WeightDeclaration(
                0, 0, 0, 0,
                0, 0, 0,
                GetAttributesTotalWeight(baseDeclaration, declaration),
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                0, 0);
        }

        /// <summary>
        /// Methods fill the most slots: fixed type and return-type weights (20 each), an
        /// initializer weight when either side has one, and graded body and parameter weights. For
        /// example, a method with modifiers, a 30-element body and 3 parameters contributes 10, 100
        /// and 20 to those slots.
        /// </summary>
        internal WeightDeclaration GetMethodTotalWeight(
            MethodDeclaration baseDeclaration, 
            MethodDeclaration declaration)
        {
            return new WeightDeclaration(
                0, TYPE_WEIGHT, 0, RETURN_TYPE_WEIGHT,
                GetModifiersTotalWeight(baseDeclaration, declaration),
                0,
                GetInitializerTotalWeight(baseDeclaration, declaration),
                GetAttributesTotalWeight(baseDeclaration, declaration),
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                GetBodyTotalWeight(baseDeclaration, declaration),
                GetParametersTotalWeight(baseDeclaration, declaration));
        }

        /// <summary>
        /// Fields get VARIABLES_WEIGHT (40) when either side lists variables, and a fixed
        /// TYPE_WEIGHT in two slots.
        /// </summary>
        internal WeightDeclaration GetFieldTotalWeight(
            FieldDeclaration baseDeclaration,
            FieldDeclaration declaration)
        {
            return new WeightDeclaration(
                GetVariablesTotalWeight(baseDeclaration, declaration),
                TYPE_WEIGHT, TYPE_WEIGHT, 
                0,
                GetModifiersTotalWeight(baseDeclaration, declaration),
                0, 0,
                GetAttributesTotalWeight(baseDeclaration, declaration),
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                0, 0);
        }

        /// <summary>
        /// Delegates get a fixed return-type weight and a parameter weight, but no body weight.
        /// </summary>
        internal WeightDeclaration GetDelegateTotalWeight(
            DelegateDeclaration baseDeclaration,
            DelegateDeclaration declaration)
        {
            return new WeightDeclaration(
                0, 0, 
                0, RETURN_TYPE_WEIGHT,
                GetModifiersTotalWeight(baseDeclaration, declaration),
                0, 0,
                GetAttributesTotalWeight(baseDeclaration, declaration),
                GetTrealingCommentsTotalWeight(baseDeclaration, declaration),
                GetLeadingCommentsTotalWeight(baseDeclaration, declaration),
                0,
                GetParametersTotalWeight(baseDeclaration, declaration));
        }

        double GetVariablesTotalWeight(
            FieldDeclaration baseDeclaration,
            FieldDeclaration declaration)
        {
            return GetListTotalWeight(
                baseDeclaration.Variables, declaration.Variables,
                VARIABLES_WEIGHT);
        }

        /// <summary>
        /// Works for any declaration that implements IModifiable; identical modifier lists on both
        /// sides still earn 10.
        /// </summary>
        double GetModifiersTotalWeight(IModifiable baseDeclaration, IModifiable declaration)
        {
            return GetListTotalWeight(
                baseDeclaration.Modifiers, declaration.Modifiers,
                MODIFIERS_WEIGHT);
        }

        double GetInheritanceTotalWeight(TypeDeclaration baseDeclaration, TypeDeclaration declaration)
        {
            return GetListTotalWeight(
                baseDeclaration.Inheritance, declaration.Inheritance,
                INHERITANCE_WEIGHT);
        }

        /// <summary>
        /// Comments are weighed on presence alone: a comment that was added, removed or left
        /// unchanged gives 10, as long as one side has any.
        /// </summary>
        double GetLeadingCommentsTotalWeight(Declaration baseDeclaration, Declaration declaration)
        {
            return GetListTotalWeight(
                baseDeclaration.LeadingComments, declaration.LeadingComments,
                LEADING_COMMENTS_WEIGHT);
        }

        double GetTrealingCommentsTotalWeight(Declaration baseDeclaration, Declaration declaration)
        {
            return GetListTotalWeight(
                baseDeclaration.TrailingComments, declaration.TrailingComments,
                TREALING_COMMENTS_WEIGHT);
        }

        double GetAttributesTotalWeight(Declaration baseDeclaration, Declaration declaration)
        {
            return GetListTotalWeight(
                baseDeclaration.AttributeDeclarations, declaration.AttributeDeclarations,
                ATTRIBUTES_WEIGHT);
        }

        /// <summary>
        /// Called only for enums; a type string that is null or empty on both sides costs nothing.
        /// </summary>
        double GetOptionalTypeTotalWeight(
            ITypable baseDeclaration,
            ITypable declaration)
        {
            return GetOptionalStringFieldTotalWeight(
                baseDeclaration.Type, declaration.Type,
                TYPE_WEIGHT);
        }

        double GetInitializerTotalWeight(
            MethodDeclaration baseDeclaration,
            MethodDeclaration declaration)
        {
            return GetOptionalStringFieldTotalWeight(
                baseDeclaration.Initializer, declaration.Initializer,
                INITIALIZER_WEIGHT);
        }

        double GetParametersTotalWeight(
            Parametrizable baseDeclaration,
            Parametrizable declaration)
        {
            // The parameter count used is whatever ListComparer.GetMaxNumber returns for the two
            // lists; the checks below grade it.
            int maxNumberParameters = ListComparer<ParameterDeclaration>.GetMaxNumber(
                baseDeclaration.Parameters, declaration.Parameters);

            // Exactly one parameter gives 10. Any other count below
            // MIN_PARAMETERS_COUNT_FOR_SEVERAL (5) gives 20, and five or more give 30; for
            // example, 7 parameters give 30.
            if (maxNumberParameters == 1)
                return ONE_PARAMETER_WEIGHT;

            if (maxNumberParameters < MIN_PARAMETERS_COUNT_FOR_SEVERAL)
                return FEW_PARAMETERS_WEIGHT;

            return SEVERAL_PARAMETERS_WEIGHT;
        }

        /// <summary>
        /// Applies the same presence rule as GetListTotalWeight to strings, treating null and ""
        /// alike.
        /// </summary>
        static double GetOptionalStringFieldTotalWeight(
            string baseField, 
            string field, 
            double fieldWeight)
        {
            // A non-empty base is enough to earn the weight; the other value is checked only when
            // the base is empty.
            if (!string.IsNullOrEmpty(baseField))
                return fieldWeight;

            return string.IsNullOrEmpty(field) ? 0: fieldWeight;
        }

        double GetBodyTotalWeight<T>(
            T baseDeclaration, 
            T declaration) where T : Declaration, IBodyDeclaration
        {
            // When both bodies are null or empty, the result is 0 and the measurer is not called.
            if (string.IsNullOrEmpty(baseDeclaration.Body) &&
                string.IsNullOrEmpty(declaration.Body))
                return 0;

            // Both sides go through the measurer even when only one has a body, and the larger of
            // the two element counts decides the band.
            BodyDiffComparableProxy baseBodyComparable =
                mDeclarationModificationMeasurer.GetDeclarationComparableBody(baseDeclaration);

            BodyDiffComparableProxy bodyComparable =
                mDeclarationModificationMeasurer.GetDeclarationComparableBody(declaration);

            int numberElements = Math.Max(
                baseBodyComparable.NumElements, 
                bodyComparable.NumElements);

            // The checks are strict: 51 or more elements give 200, 21 to 50 give 100, and 20 or
            // fewer give 50. For example, exactly 50 elements give 100.
            if (numberElements > MIN_BODY_SIZE_FOR_BIG)
                return BIG_BODY_WEIGHT;

            if (numberElements > MIN_BODY_SIZE_FOR_MEDIUM)
                return MEDIUM_BODY_WEIGHT;

            return SMALL_BODY_WEIGHT;
        }

        /// <summary>
        /// Order matters only for speed: a non-empty base returns at once. Otherwise the result is
        /// the weight when the other list has items, and 0 when both are null or empty.
        /// </summary>
        double GetListTotalWeight<T>(
            IList<T> baseList,
            IList<T> list,
            double weight)
        {
            if (!IsEmptyList(baseList))
                return weight;

            return IsEmptyList(list) ? 0: weight;
        }

        /// <summary>
        /// Null counts as empty, so callers never need to check list properties before passing
        /// them.
        /// </summary>
        bool IsEmptyList<T>(IList<T> list)
        {
            return list == null || list.Count == 0;
        }

        /// <summary>
        /// Weights are plain points; a body (50 to 200) outweighs any other single part, the
        /// largest of which is VARIABLES_WEIGHT at 40.
        /// </summary>
        const double VARIABLES_WEIGHT = 40;
        const double ALIAS_WEIGHT = 20;
        const double TYPE_WEIGHT = 20;
        const double RETURN_TYPE_WEIGHT = 20;
        const double MODIFIERS_WEIGHT = 10;
        const double INHERITANCE_WEIGHT = 10;
        const double INITIALIZER_WEIGHT = 10;
        const double ATTRIBUTES_WEIGHT = 10;
        const double LEADING_COMMENTS_WEIGHT = 10;
        const double TREALING_COMMENTS_WEIGHT = 10;
        const double SMALL_BODY_WEIGHT = 50;
        const double MEDIUM_BODY_WEIGHT = 100;
        const double BIG_BODY_WEIGHT = 200;
        const double ONE_PARAMETER_WEIGHT = 10;
        const double FEW_PARAMETERS_WEIGHT = 20;
        const double SEVERAL_PARAMETERS_WEIGHT = 30;

        /// <summary>
        /// Body sizes are compared with &gt;, so each threshold is the last size that stays in the
        /// lower band.
        /// </summary>
        const int MIN_BODY_SIZE_FOR_BIG = 50;
        const int MIN_BODY_SIZE_FOR_MEDIUM = 20;
        /// <summary>
        /// Parameter counts are compared with &lt;, so five parameters already count as several.
        /// </summary>
        const int MIN_PARAMETERS_COUNT_FOR_SEVERAL = 5;

        /// <summary>
        /// Turns a declaration into a BodyDiffComparableProxy whose NumElements grades the body
        /// weight.
        /// </summary>
        WeightDeclarationModificationMeasurer mDeclarationModificationMeasurer;
    }
}
