/*
 * Scores how far a declaration differs from a base declaration as a fraction of a per-kind total
 * weight. The score runs from 0 for unchanged to 1 for over the allowed limit, and is positive
 * infinity when the two cannot be compared. GetChangesPerUnit dispatches on the base declaration's
 * type to one method per kind. Each of these gets component weights from
 * WeightDeclarationCalculator and adds the weight of each differing component in a fixed order,
 * stopping with 1 once the sum passes maxAllowedChangesPerUnit times the total. String components
 * count all or nothing, while lists and bodies are diffed proportionally against the budget that
 * is left.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class WeightDeclarationModificationMeasurer : DeclarationModificationMeasurer
    {
        internal WeightDeclarationModificationMeasurer()
        {
            // The calculator is handed this measurer, and for each declaration kind it supplies
            // the total weight and each component's share that the methods below use.
            mTotalWeightCalculator = new WeightDeclarationCalculator(this);
        }
        /// <summary>
        /// Equal Ids return 0 without looking at content. Types are tested in this order and the
        /// first match wins. If the second declaration is of another kind, its as cast yields null
        /// and the chosen method returns positive infinity. A base kind not listed here also gives
        /// positive infinity.
        /// </summary>
        internal override double GetChangesPerUnit(Declaration baseDeclaration, Declaration declaration, double maxAllowedChangesPerUnit)
        {
            if (baseDeclaration.Id == declaration.Id)
                return 0;
            if (baseDeclaration is UsingDeclaration)
            {
                return GetUsingChangesPerUnit(
                    baseDeclaration as UsingDeclaration, declaration as UsingDeclaration,
                    maxAllowedChangesPerUnit);
            }
            if (baseDeclaration is MethodDeclaration)
            {
                return GetMethodChangesPerUnit(
                    baseDeclaration as MethodDeclaration, declaration as MethodDeclaration,
                    maxAllowedChangesPerUnit);
            }
            if (baseDeclaration is PropertyDeclaration)
            {
                return GetPropertyChangesPerUnit(
                    baseDeclaration as PropertyDeclaration, declaration as PropertyDeclaration,
                    maxAllowedChangesPerUnit);
            }
            if (baseDeclaration is FieldDeclaration)
            {
                return GetFieldChangesPerUnit(
                    baseDeclaration as FieldDeclaration, declaration as FieldDeclaration,
                    maxAllowedChangesPerUnit);
            }
            if (baseDeclaration is TypeDeclaration)
            {
                return GetTypeChangesPerUnit(
                    baseDeclaration as TypeDeclaration, declaration as TypeDeclaration,
                    maxAllowedChangesPerUnit);
            }
            if (baseDeclaration is EnumDeclaration)
            {
                return GetEnumChangesPerUnit(
                    baseDeclaration as EnumDeclaration, declaration as EnumDeclaration,
                    maxAllowedChangesPerUnit);
            }
            if (baseDeclaration is DelegateDeclaration)
            {
                return GetDelegateChangesPerUnit(
                    baseDeclaration as DelegateDeclaration, declaration as DelegateDeclaration,
                    maxAllowedChangesPerUnit);
            }
            if (baseDeclaration is NamespaceDeclaration)
            {
                return GetNamespaceChangesPerUnit(
                    baseDeclaration as NamespaceDeclaration, declaration as NamespaceDeclaration,
                    maxAllowedChangesPerUnit);
            }
            if (baseDeclaration is OptionDeclaration)
            {
                return GetOptionChangesPerUnit(
                    baseDeclaration as OptionDeclaration, declaration as OptionDeclaration,
                    maxAllowedChangesPerUnit);
            }
            // float.PositiveInfinity widens to double positive infinity, which is greater than any
            // finite limit a caller compares against.
            return float.PositiveInfinity;
        }
        /// <summary>
        /// Builds the comparable form of a body once per declaration Id and keeps it in
        /// mDeclarations, so repeated comparisons of one declaration do not wrap its body again.
        /// Any declaration carrying the same Id gets the cached proxy, not one built from its own
        /// body.
        /// </summary>
        internal BodyDiffComparableProxy GetDeclarationComparableBody<T> (T declaration)
            where T : Declaration, IBodyDeclaration
        {
            BodyDiffComparableProxy declarationComparableBody;
            if (mDeclarations.TryGetValue(declaration.Id, out declarationComparableBody))
                return declarationComparableBody;
            declarationComparableBody = new BodyDiffComparableProxy(declaration.Body);
            mDeclarations.Add(declaration.Id, declarationComparableBody);
            return declarationComparableBody;
        }
        /// <summary>
        /// Usings are scored on attributes and comments alone. The first step starts from a running
        /// total of 0 because nothing has been counted yet.
        /// </summary>
        double GetUsingChangesPerUnit(
            UsingDeclaration baseDeclaration, UsingDeclaration declaration,
            double maxAllowedChangesPerUnit )
        {
            // Only GetChangesPerUnit calls this method, so a null here means the other declaration
            // was not a using.
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetUsingTotalWeight(baseDeclaration, declaration);
            // A zero total would make the final division meaningless, so a kind with no weight
            // counts as unchanged.
            if (totalWeight.TotalWeight == 0)
                return 0;
            // Example: a total of 10 and maxAllowedChangesPerUnit 0.3 give a limit of 3.
            // Differences of 1 and 1.5 sum to 2.5 and the method returns 0.25; one more difference
            // of 1 makes 3.5, and the method returns 1 at that check.
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            double differenceWeight = GetAttributesChangesWeight(
                baseDeclaration, declaration, 0, maximumWeight, totalWeight);
            // Leaving here skips the remaining comparisons. The returned 1 only says the pair is
            // over the limit; it is not the exact fraction.
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }

        /// <summary>
        /// Types are scored on alias, inheritance list, modifiers, attributes and comments; the
        /// members of the type do not enter this score.
        /// </summary>
        private double GetTypeChangesPerUnit(
            TypeDeclaration baseDeclaration, TypeDeclaration declaration,
            double maxAllowedChangesPerUnit )
        {
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetTypeTotalWeight(baseDeclaration, declaration);
            if (totalWeight.TotalWeight == 0)
                return 0;
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            // Alias is all or nothing, so this step needs neither the running total nor the limit.
            double differenceWeight = GetAliasChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetInheritanceChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetModifiersChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetAttributesChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }

        /// <summary>
        /// Enums weigh the optional underlying type first, so a type missing on both sides counts
        /// as equal, then the body, modifiers, attributes and comments.
        /// </summary>
        double GetEnumChangesPerUnit(
            EnumDeclaration baseDeclaration, EnumDeclaration declaration,
            double maxAllowedChangesPerUnit)
        {
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetEnumTotalWeight(baseDeclaration, declaration);
            if (totalWeight.TotalWeight == 0)
                return 0;
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            double differenceWeight = GetOptionalTypeChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            // The body step gets the running total so that it only measures up to the weight still
            // left under the limit.
            differenceWeight += GetBodyChangesWeight<EnumDeclaration>(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetModifiersChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetAttributesChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }

        /// <summary>
        /// Properties need a type, which is compared as exact text, before body, modifiers,
        /// attributes and comments are weighed.
        /// </summary>
        double GetPropertyChangesPerUnit(
            PropertyDeclaration baseDeclaration, PropertyDeclaration declaration,
            double maxAllowedChangesPerUnit)
        {
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetPropertyTotalWeight(baseDeclaration, declaration);
            if (totalWeight.TotalWeight == 0)
                return 0;
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            double differenceWeight = GetMandatoryTypeChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetBodyChangesWeight<PropertyDeclaration>(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetModifiersChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetAttributesChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }

        /// <summary>
        /// Options, like usings and namespaces, are scored on attributes and comments alone.
        /// </summary>
        double GetOptionChangesPerUnit(
            OptionDeclaration baseDeclaration, OptionDeclaration declaration,
            double maxAllowedChangesPerUnit )
        {
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetOptionTotalWeight(baseDeclaration, declaration);
            if (totalWeight.TotalWeight == 0)
                return 0;
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            double differenceWeight = GetAttributesChangesWeight(
                baseDeclaration, declaration, 0, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }

        double GetNamespaceChangesPerUnit(
            NamespaceDeclaration baseDeclaration, NamespaceDeclaration declaration,
            double maxAllowedChangesPerUnit)
        {
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetNamespaceTotalWeight(baseDeclaration, declaration);
            if (totalWeight.TotalWeight == 0)
                return 0;
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            double differenceWeight = GetAttributesChangesWeight(
                baseDeclaration, declaration, 0, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }

        /// <summary>
        /// Methods run the longest chain: alias, return type, initializer, parameters, body,
        /// modifiers, attributes and comments. The three all-or-nothing string checks come first,
        /// so a pair already over the limit after them never reaches the list and body diffs.
        /// </summary>
        double GetMethodChangesPerUnit(
            MethodDeclaration baseDeclaration, MethodDeclaration declaration,
            double maxAllowedChangesPerUnit)
        {
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetMethodTotalWeight(baseDeclaration, declaration);
            if (totalWeight.TotalWeight == 0)
                return 0;
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            double differenceWeight = GetAliasChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GeReturnTypeChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            // An initializer missing on both sides counts as unchanged; adding or removing one
            // costs its full weight.
            differenceWeight += GetInitializerChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetParametersChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetBodyChangesWeight<MethodDeclaration>(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetModifiersChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetAttributesChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }

        /// <summary>
        /// Fields weigh alias, type and declared variables, then modifiers. Unlike most kinds here,
        /// comments are weighed before attributes, which changes the step at which an over-limit
        /// pair stops.
        /// </summary>
        double GetFieldChangesPerUnit(
            FieldDeclaration baseDeclaration, FieldDeclaration declaration,
            double maxAllowedChangesPerUnit)
        {
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetFieldTotalWeight(baseDeclaration, declaration);
            if (totalWeight.TotalWeight == 0)
                return 0;
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            double differenceWeight = GetAliasChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetMandatoryTypeChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetVariableChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetModifiersChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetAttributesChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }
      
        /// <summary>
        /// Delegates are scored on return type, parameters, modifiers, comments and attributes,
        /// with no alias or body step.
        /// </summary>
        double GetDelegateChangesPerUnit(
            DelegateDeclaration baseDeclaration, DelegateDeclaration declaration,
            double maxAllowedChangesPerUnit)
        {
            if (baseDeclaration == null || declaration == null)
                return float.PositiveInfinity;
            WeightDeclaration totalWeight =
                mTotalWeightCalculator.GetDelegateTotalWeight(baseDeclaration, declaration);
            if (totalWeight.TotalWeight == 0)
                return 0;
            double maximumWeight = maxAllowedChangesPerUnit * totalWeight.TotalWeight;
            double differenceWeight = GeReturnTypeChangesWeight(
                baseDeclaration, declaration, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetParametersChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetModifiersChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetCommentChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            differenceWeight += GetAttributesChangesWeight(
                baseDeclaration, declaration, differenceWeight, maximumWeight, totalWeight);
            if (differenceWeight > maximumWeight)
                return 1;
            return differenceWeight / totalWeight.TotalWeight;
        }

        /// <summary>
        /// Null and empty are treated alike, so a list going from null to empty is no change.
        /// </summary>
        bool IsEmptyList<T>(IList<T> list)
        {
            return list == null || list.Count == 0;
        }

        /// <summary>
        /// Alias text is compared exactly, and any difference costs the full alias weight.
        /// </summary>
        double GetAliasChangesWeight(
            Declaration baseDeclaration, Declaration declaration, WeightDeclaration declarationTotalWeight)
        {
            return baseDeclaration.Alias.Equals(declaration.Alias) ? 0 :
                declarationTotalWeight.AliasWeight;
        }

        double GetAttributesChangesWeight(
            Declaration baseDeclaration, Declaration declaration, double currentChangesWeight,
            double maxAllowedChangesWeight, WeightDeclaration declarationTotalWeight)
        {
            return GetListFieldChangesWeight(baseDeclaration.AttributeDeclarations,
                declaration.AttributeDeclarations, declarationTotalWeight.AtributesWeight,
                currentChangesWeight, maxAllowedChangesWeight);
        }
        /// <summary>
        /// Leading and trailing comments are weighed separately. The trailing step's running total
        /// includes the leading result, so its budget is what is left after both the earlier
        /// components and the leading comments.
        /// </summary>
        double GetCommentChangesWeight(
            Declaration baseDeclaration, Declaration declaration, double currentChangesWeight,
            double maxAllowedChangesWeight, WeightDeclaration declarationTotalWeight)
        {
            double differenceWeight = GetListFieldChangesWeight(baseDeclaration.LeadingComments,
                declaration.LeadingComments, declarationTotalWeight.LeadingCommentsWeight,
                currentChangesWeight, maxAllowedChangesWeight);
            if (differenceWeight > maxAllowedChangesWeight)
                return differenceWeight;
            differenceWeight += GetListFieldChangesWeight(baseDeclaration.TrailingComments,
                declaration.TrailingComments, declarationTotalWeight.TrealingCommetnsWeight,
                currentChangesWeight + differenceWeight, maxAllowedChangesWeight);
            if (differenceWeight > maxAllowedChangesWeight)
                return differenceWeight;
            return differenceWeight;
        }

        /// <summary>
        /// Inherited types go through the proportional list comparison, so a partial change costs
        /// only a share of InheritanceWeight.
        /// </summary>
        double GetInheritanceChangesWeight(
            TypeDeclaration baseDeclaration, TypeDeclaration declaration, double currentChangesWeight,
            double maxAllowedChangesWeight, WeightDeclaration declarationTotalWeight)
        {
            return GetListFieldChangesWeight(baseDeclaration.Inheritance,
                declaration.Inheritance, declarationTotalWeight.InheritanceWeight,
                currentChangesWeight, maxAllowedChangesWeight);
        }

        /// <summary>
        /// Declared variables are compared as a list, so changing one of several variables costs
        /// part of VariablesWeight.
        /// </summary>
        double GetVariableChangesWeight(
            FieldDeclaration baseDeclaration, FieldDeclaration declaration,
            double currentChangesWeight, double maxAllowedChangesWeight,
            WeightDeclaration declarationTotalWeight)
        {
            return GetListFieldChangesWeight(baseDeclaration.Variables,
                declaration.Variables, declarationTotalWeight.VariablesWeight,
                currentChangesWeight, maxAllowedChangesWeight);
        }

        /// <summary>
        /// Parameters are compared as a list, both for methods and for delegates, through the
        /// shared Parametrizable shape.
        /// </summary>
        double GetParametersChangesWeight(
            Parametrizable baseDeclaration, Parametrizable declaration, double currentChangesWeight,
            double maxAllowedChangesWeight, WeightDeclaration declarationTotalWeight)
        {
            return GetListFieldChangesWeight(baseDeclaration.Parameters,
                declaration.Parameters, declarationTotalWeight.ParameterWeight,
                currentChangesWeight, maxAllowedChangesWeight);
        }
        /// <summary>
        /// A required type is compared with string equality, under which two nulls match.
        /// </summary>
        double GetMandatoryTypeChangesWeight(
            ITypable baseDeclaration, ITypable declaration, WeightDeclaration declarationTotalWeight)
        {
            return GetMandatoryStringFieldChangesWeight
                (baseDeclaration.Type, declaration.Type, declarationTotalWeight.TypeWeight);
        }
        /// <summary>
        /// Null and empty type text both count as an absent type.
        /// </summary>
        double GetOptionalTypeChangesWeight(
            ITypable baseDeclaration, ITypable declaration, WeightDeclaration declarationTotalWeight)
        {
            return GetOptionalStringFieldChangesWeight
                (baseDeclaration.Type, declaration.Type, declarationTotalWeight.TypeWeight);
        }

        double GetInitializerChangesWeight(
            MethodDeclaration baseDeclaration, MethodDeclaration declaration,
            WeightDeclaration declarationTotalWeight)
        {
            return GetOptionalStringFieldChangesWeight(baseDeclaration.Initializer,
                declaration.Initializer, declarationTotalWeight.InitialializerWeight);
        }
        /// <summary>
        /// Return type is required text and is compared exactly.
        /// </summary>
        double GeReturnTypeChangesWeight(
            IReturnableType baseDeclaration, IReturnableType declaration, WeightDeclaration declarationTotalWeight)
        {
            return GetMandatoryStringFieldChangesWeight(baseDeclaration.ReturnType,
                declaration.ReturnType, declarationTotalWeight.ReturnTypeWeight);
        }

        double GetMandatoryStringFieldChangesWeight(string baseField, string field, double fieldWeight)
        {
            return baseField == field ? 0 : fieldWeight;
        }

        /// <summary>
        /// Two absent values are no change, one absent value and one present value is a full
        /// change, and otherwise plain text equality decides. Example: null against empty gives 0,
        /// and null against any text gives fieldWeight.
        /// </summary>
        double GetOptionalStringFieldChangesWeight(string baseField, string field, double fieldWeight)
        {
            if (string.IsNullOrEmpty(baseField))
                return string.IsNullOrEmpty(field) ? 0 : fieldWeight;
            if (string.IsNullOrEmpty(field))
                return fieldWeight;
            return baseField.Equals(field) ? 0 : fieldWeight;
        }

        /// <summary>
        /// Modifier lists are diffed proportionally, so adding one modifier to several existing
        /// ones costs a share of ModifiersWeight.
        /// </summary>
        double GetModifiersChangesWeight(
            IModifiable baseDeclaration, IModifiable declaration, double currentChangesWeight,
            double maxAllowedChangesWeight, WeightDeclaration declarationTotalWeight)
        {
            return GetListFieldChangesWeight(baseDeclaration.Modifiers, declaration.Modifiers,
                declarationTotalWeight.ModifiersWeight, currentChangesWeight, maxAllowedChangesWeight);
        }

        /// <summary>
        /// Follows the same scheme as the list comparison, except that the bodies come through the
        /// Id-keyed cache and an empty or missing body on one side costs the full BodyWeight.
        /// </summary>
        double GetBodyChangesWeight<T>(
            T baseDeclaration, T declaration, double currentChangesWeight,
            double maxAllowedChangesWeight, WeightDeclaration declarationTotalWeight)
            where T : Declaration, IBodyDeclaration
        {
            if (string.IsNullOrEmpty(baseDeclaration.Body))
                return string.IsNullOrEmpty(declaration.Body) ? 0 : declarationTotalWeight.BodyWeight;
            if (string.IsNullOrEmpty(declaration.Body))
                return declarationTotalWeight.BodyWeight;
            // The weight still free under the limit becomes a per-unit cap for the comparer.
            double maximumPerUnit = maxAllowedChangesWeight - currentChangesWeight;
            double maxUnit = maximumPerUnit >= declarationTotalWeight.BodyWeight ? 1 :
                System.Math.Ceiling(maximumPerUnit / declarationTotalWeight.BodyWeight);
            BodyDiffComparableProxy proxyBase = this.GetDeclarationComparableBody(baseDeclaration);
            BodyDiffComparableProxy proxy = this.GetDeclarationComparableBody(declaration);
            double modificationPerUnit = GetChangesPerUnit(proxyBase, proxy, maxUnit);
            // A measured change of 1 or more is capped at the full body weight; below that the
            // share scales linearly.
            return modificationPerUnit >= 1 ? declarationTotalWeight.BodyWeight :
                modificationPerUnit * declarationTotalWeight.BodyWeight;
        }
        /// <summary>
        /// Returns a share of fieldWeight: 0 when both lists are empty, all of it when only one is,
        /// and otherwise the measured per-unit change times fieldWeight, capped at fieldWeight.
        /// </summary>
        double GetListFieldChangesWeight<T>(IList<T> baseList, IList<T> list, double fieldWeight,
            double currentChangesWeight, double maxAllowedChangesWeight)
        {
            if (IsEmptyList(baseList))
                return IsEmptyList(list) ? 0 : fieldWeight;
            if (IsEmptyList(list))
                return fieldWeight;

            double maximumPerUnit = maxAllowedChangesWeight - currentChangesWeight;
            // Any positive budget below fieldWeight rounds up to 1, so the cap is 1 whenever some
            // budget remains. With fieldWeight 2, budgets of 5 and 0.5 both give 1, and a budget
            // of 0 gives 0.
            double maxUnit = maximumPerUnit >= fieldWeight ? 1 : System.Math.Ceiling(maximumPerUnit / fieldWeight);
            ListDiffComparableWrapper<T> proxyBase = new ListDiffComparableWrapper<T>(baseList);
            ListDiffComparableWrapper<T> proxy = new ListDiffComparableWrapper<T>(list);
            double modificationPerUnit = GetChangesPerUnit(proxyBase, proxy, maxUnit);
            // Example: a measured 0.25 with fieldWeight 2 adds 0.5, and a measured 1.2 adds just
            // 2.
            return modificationPerUnit >= 1 ? fieldWeight : modificationPerUnit * fieldWeight;
        }
        
        /// <summary>
        /// Built once in the constructor and used by every per-kind method to get its total and
        /// component weights.
        /// </summary>
        WeightDeclarationCalculator mTotalWeightCalculator;
    }
}
