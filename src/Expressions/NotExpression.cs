/*
 * Logical negation node for the expression language. CheckTypes accepts only an operand whose
 * checked type is exactly bool, and reports bool. Evaluate evaluates the operand, unboxes it as
 * bool and returns the opposite value. ToString prefixes the operand's text with "NOT ".
 */
using System;

namespace Sage.Common.Expressions
{
    public class NotExpression : UnaryOperatorExpression, INotExpression
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NotExpression"/> class.
        /// </summary>
        /// <param name="operand">The operand.</param>
        /// <param name="startLine">The start line.</param>
        /// <param name="startChar">The start char.</param>
        /// <param name="endLine">The end line.</param>
        /// <param name="endChar">The end char.</param>
        public NotExpression( IExpression operand, int startLine, int startChar, int endLine, int endChar )
            : base( operand, startLine, startChar, endLine, endChar )
        {
        }
        #endregion
        #region Standard Expression Methods

        /// <summary>
        /// Evaluates this expression using the supplied <see cref="IExpressionEnvironment"/>.
        /// </summary>
        public override object Evaluate( IExpressionEnvironment env )
        {
            // Must be a Boolean... get it's value
            bool operandValue = (bool)( Operand.Evaluate( env ) );

            // Now return the oposite
            return !operandValue;
        }

        /// <summary>
        /// The comparison is against typeof(bool) itself, so no conversion from other types is
        /// attempted. Evaluate does not call this method, so an operand value that is not a bool
        /// fails only at the unboxing cast there.
        /// </summary>
        public override Type CheckTypes( IExpressionEnvironment env )
        {
            Type returnType = this.Operand.CheckTypes( env );

            // Check whether the 'not' operand supports the type of the Operand
            if( returnType != typeof( bool ) )
            {
                // The message uses the full type name. For example, an int operand reports
                // "System.Int32".
                throw new ExpressionTypeException( "'NOT' is not defined for objects of type " + returnType.FullName, this );
            }

            // As only boolean values are supported, so ignore returnType and always return Boolean.
            return typeof( System.Boolean );
        }
        #endregion

        #region Visitor Pattern

        protected override void AcceptCore( ExpressionVisitor visitor )
        {
            // Children are visited only when OnVisiting returns true. OnVisited is called in every
            // case.
            if( visitor.OnVisiting( this ) && ChildrenCount > 0 )
            {
                AcceptChildren( visitor, Children );
            }
            visitor.OnVisited( this );
        }
        #endregion

        #region Miscellaneous
        /// <summary>
        /// Returns a functional string representation of this expression, used for providing custom transformations such as SQL from this expression.
        /// </summary>
        /// <returns>A string containing a pseudocode expression that is functionally identical to this expression,
        ///		this string can be used to created an identical expression using the ExpressionFactory.CreateExpression function.</returns>
        public override string ToString()
        {
            // The operand's text is appended exactly as it is after "NOT ".
            return "NOT " + Operand.ToString();
        }
        #endregion
    }
}
