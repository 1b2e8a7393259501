/*
 * Attribute carrying a RequiresMultiplePassEvaluation value that is set in the constructor,
 * defaulting to Two when none is given, and read back through the read-only Type property.
 */
namespace Sage.Common.Expressions
{
    using System;

    /// <summary>
    /// This attribute states that all expressions entered in calculators containing
    /// this property/field shoud be parsed to include a MultiplePassEvaluationConstant
    /// node (preventing optimization out of the tree).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RequiresMultiplePassEvaluationAttribute : Attribute
    {
        /// <summary>
        /// Set only by a constructor, so the value cannot change after the attribute is built.
        /// </summary>
        private RequiresMultiplePassEvaluation _eType;
        
        /// <summary>
        /// Constructor. This will default to Two.
        /// </summary>
        public RequiresMultiplePassEvaluationAttribute() : this(RequiresMultiplePassEvaluation.Two)
        {
        }

        /// <summary>
        /// Constructor. Pass in the pass type required
        /// </summary>
        /// <param name="type">The pass evaluation type required.</param>
        public RequiresMultiplePassEvaluationAttribute(RequiresMultiplePassEvaluation type)
        {
            _eType = type;
        }

        /// <summary>
        /// Gets the required pass evaluation type
        /// </summary>
        public RequiresMultiplePassEvaluation Type
        {
            get { return _eType; }
        }
    }
}
