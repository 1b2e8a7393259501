/*
 * Negated LIKE: true when a string does not match the pattern; a null value or pattern still
 * gives false.
 */
namespace Sage.Common.Expressions
{
	public class NotLikeExpression : LikeExpression
	{
		public NotLikeExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		protected override string FriendlyOperatorName
		{
			get { return "'NOT LIKE'"; }
		}

		public static new bool PrimitiveOperator(string lhs, string rhs)
		{
			return lhs != null && rhs != null && !IsMatch(lhs, rhs);
		}

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			return Lhs.ToString() + " NOT LIKE " + Rhs.ToString();
		}
	}
}
