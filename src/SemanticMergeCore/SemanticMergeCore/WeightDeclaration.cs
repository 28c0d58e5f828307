/*
 * Holds twelve per-part weights for a declaration, from variables through body and parameters,
 * plus their sum. Every value is set once in the constructor and only read afterwards, so
 * TotalWeight always equals the sum of the parts it was built from.
 */
namespace Codice.CM.SemanticMerge
{
    internal class WeightDeclaration
    {
        /// <summary>
        /// Every parameter is a double passed by position, so swapping two arguments swaps those
        /// weights with no compile error. No value is range-checked, so negatives or all zeros are
        /// accepted and TotalWeight can be zero or negative.
        /// </summary>
        internal WeightDeclaration(
            double variablesWeight, 
            double aliasWeight, 
            double typeWeight, 
            double returnTypeWeight, 
            double modifiersWeight,
            double inheritanceWeight, 
            double initializerWeight, 
            double attributesWeight, 
            double leadingCommentsWeight,
            double trailingCommentsWeight, 
            double bodyWeight, 
            double parameterWeight)
        {
            mVariablesWeight = variablesWeight;
            mAliasWeight = aliasWeight;
            mTypeWeight = typeWeight;
            mReturnTypeWeight = returnTypeWeight;
            mModifiersWeight = modifiersWeight;
            mInheritanceWeight = inheritanceWeight;
            mInitializerWeight = initializerWeight;
            mAttributesWeight = attributesWeight;
            mLeadingCommentsWeight = leadingCommentsWeight;
            mTrailingCommentsWeight = trailingCommentsWeight;
            mBodyWeight = bodyWeight;
            mParameterWeight = parameterWeight;

            // The sum is computed once here, not on each read. For example, a body weight of 1 and
            // 0.5 for each of the other eleven parts gives 1 + 11 × 0.5 = 6.5.
            mTotalWeight = 
                mVariablesWeight +
                mAliasWeight + 
                mTypeWeight + 
                mReturnTypeWeight + 
                mModifiersWeight +
                mInheritanceWeight + 
                mInitializerWeight + 
                mAttributesWeight + 
                mLeadingCommentsWeight +
                mTrailingCommentsWeight + 
                mBodyWeight + 
                mParameterWeight;
        }

        internal double VariablesWeight
        {
            get
            {
                return mVariablesWeight;
            }
        }

        internal double AliasWeight
        {
            get
            {
                return mAliasWeight;
            }
        }

        internal double TypeWeight
        {
            get
            {
                return mTypeWeight;
            }
        }

        internal double ReturnTypeWeight
        {
            get
            {
                return mReturnTypeWeight;
            }
        }

        internal double ModifiersWeight
        {
            get
            {
                return mModifiersWeight;
            }
        }

        internal double InheritanceWeight
        {
            get
            {
                return mInheritanceWeight;
            }
        }

        internal double InitialializerWeight
        {
            get
            {
                return mInitializerWeight;
            }
        }

        internal double AtributesWeight
        {
            get
            {
                return mAttributesWeight;
            }
        }

        internal double LeadingCommentsWeight
        {
            get
            {
                return mLeadingCommentsWeight;
            }
        }

        internal double TrealingCommetnsWeight
        {
            get
            {
                return mTrailingCommentsWeight;
            }
        }

        internal double BodyWeight
        {
            get
            {
                return mBodyWeight;
            }
        }

        internal double ParameterWeight
        {
            get
            {
                return mParameterWeight;
            }
        }

        internal double TotalWeight
        {
            get
            {
                return mTotalWeight;
            }
        }

        /// <summary>
        /// Only the constructor writes these fields.
        /// </summary>
        double mVariablesWeight;
        double mAliasWeight;
        double mTypeWeight;
        double mReturnTypeWeight;
        double mModifiersWeight;
        double mInheritanceWeight;
        double mInitializerWeight;
        double mAttributesWeight;
        double mLeadingCommentsWeight;
        double mTrailingCommentsWeight;
        double mBodyWeight;
        double mParameterWeight;
        double mTotalWeight;
    }
}
