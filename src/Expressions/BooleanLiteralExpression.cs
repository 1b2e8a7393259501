/*
 * The literals true and false, in any letter case.
 */
namespace Sage.Common.Expressions
{
	/// <summary>Represents boolean literal expressions.</summary>
	public class BooleanLiteralExpression : LiteralExpression
	{
		public BooleanLiteralExpression(string value, int startLine, int startChar, int endLine, int endChar)
			: base(null, startLine, startChar, endLine, endChar)
		{
			_oValue = bool.Parse(value);
		}

		/// <summary>Accepts a visitor and calls its method for visiting a boolean literal and its children.</summary>
		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}
	}
}
