/*
 * A date literal such as @2020-01-02T03:04:05@ or @2020-01-02@: the text between the @
 * delimiters is parsed with the invariant culture.
 */
using System;
using System.Globalization;

namespace Sage.Common.Expressions
{
	/// <summary>Represents date-time literal expressions.</summary>
	public class DateTimeLiteralExpression : LiteralExpression
	{
		public DateTimeLiteralExpression(string value, int startLine, int startChar, int endLine, int endChar)
			: base(null, startLine, startChar, endLine, endChar)
		{
			_oValue = DateTime.Parse(value.Substring(1, value.Length - 2), CultureInfo.InvariantCulture);
		}

		/// <summary>Accepts a visitor and calls its method for visiting a date-time literal and its children.</summary>
		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}
	}
}
