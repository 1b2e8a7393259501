/*
 * Wraps a constant value, null included, as an expression node whose value and type never depend
 * on the environment. Evaluate returns the stored value and CheckTypes returns its runtime type.
 * The Value and ValueType properties call those two with a null environment, which works because
 * neither method reads it.
 */
using System;

namespace Sage.Common.Expressions
{
    /// <summary>
    /// Represents all types of literals and scalar values in an expression-language compiled expression.
    /// </summary>
	public class LiteralExpression : Expression, ILiteralExpression
    {
        /// <summary>
        /// Protected so subclasses can set the value after the base constructor runs, as the
        /// numeric literal does.
        /// </summary>
        protected object _oValue;

		/// <summary>
		/// Creates a new instance of a LiteralExpression.
		/// </summary>
		/// <param name="value">The literal value. Can be an object, but should be a System.IConvertable type.</param>
		/// <param name="startLine">The beginning line-number of this expression in the original source text.</param>
		/// <param name="startChar">The beginning col-number of this expression in the original source text.</param>
		/// <param name="endLine">The ending line-number of this expression in the original source text.</param>
		/// <param name="endChar">The ending col-number of this expression in the original source text.</param>
		public LiteralExpression(
			object value,
			int startLine,
			int startChar,
			int endLine,
			int endChar)
			: base(startLine, startChar, endLine, endChar)
		{
			this._oValue = value;
		}
		
		/// <summary>
		/// Provides the value of this expression. For LiteralExpressions,
		/// this is the literal value.
		/// </summary>
		public override object Evaluate(IExpressionEnvironment env)
        {
			return this._oValue;
		}

        /// <summary>
        /// Provides the type of this expression's value. For
        /// LiteralExpressions, this is the declared type of the literal.
        /// </summary>
        public override Type CheckTypes(IExpressionEnvironment env)
        {
            // The type comes from the stored value, so a literal 5 reports System.Int32 and a null
            // literal reports System.Object.
            if (this._oValue != null)
            {
                return this._oValue.GetType();
            }
            else
            {
                return typeof(object);
            }
        }

        /// <summary>
        /// Gets the value of this expression. For LiteralExpressions, this is
        /// the literal value.
        /// </summary>
        public object Value
        {
            // Passing null works because Evaluate ignores its environment.
            get { return Evaluate(null); }
        }

        /// <summary>
        /// Gets the type of this expression's value. For LiteralExpressions, this
        /// is the declared type of the literal.
        /// </summary>
        public Type ValueType
        {
            get { return CheckTypes(null); }
        }
		
		/// <summary>
		/// Accepts a visitor and calls its appropriate method for visiting
		/// literal expressions and its children.
		/// </summary>
        protected override void AcceptCore(ExpressionVisitor visitor)
		{
			// Same visiting rule as the other nodes: children are visited only if OnVisiting
			// agrees, and OnVisited is always called.
			if (visitor.OnVisiting(this) && this.ChildrenCount > 0)
			{
				AcceptChildren(visitor, this.Children);
			}
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			// The text form is produced by ExpressionLibrary from the value, not kept from the
			// source text.
			return ExpressionLibrary.GetLiteralExpression(this.Value);
		}
	}
}
