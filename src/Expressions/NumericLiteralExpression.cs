/*
 * Turns numeric literal text into a double when it contains a decimal point, and into an Int32
 * otherwise.
 */
using System;
using System.Globalization;

namespace Sage.Common.Expressions
{
	/// <summary>
    /// Represents numeric literal expressions.
	/// </summary>
	public class NumericLiteralExpression : LiteralExpression
	{
		public NumericLiteralExpression(
			string value,
			int startLine,
			int startChar,
			int endLine,
			int endChar)
			: base(null, startLine, startChar, endLine, endChar)
		{
			// "3.5" becomes double 3.5, parsed with the invariant culture; "42" becomes Int32 42,
			// and text beyond the Int32 range makes Convert throw.
			if (value.IndexOf('.') != -1)
			{
				this._oValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			else
			{
				this._oValue = Convert.ToInt32(value);
			}
		}

		/// <summary>
		/// Accepts a visitor and calls its appropriate method for visiting
		/// a numeric literal expression and its children.
		/// </summary>
        protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && this.ChildrenCount > 0)
			{
				AcceptChildren(visitor, this.Children);
			}
			visitor.OnVisited(this);
		}
	}
}
