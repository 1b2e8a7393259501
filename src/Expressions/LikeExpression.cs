/*
 * Pattern match of a string against a SQL LIKE pattern: '%' matches any run of characters, '_'
 * exactly one, everything else itself. Matching ignores case (invariant culture); a null value
 * or pattern never matches. Operands that are not strings fail type checking.
 */
using System.Text.RegularExpressions;

namespace Sage.Common.Expressions
{
	public class LikeExpression : BinaryOperatorExpression
	{
		public LikeExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		protected override string FriendlyOperatorName
		{
			get { return "'LIKE'"; }
		}

		public static bool PrimitiveOperator(string lhs, string rhs)
		{
			return lhs != null && rhs != null && IsMatch(lhs, rhs);
		}

		protected static bool IsMatch(string value, string pattern)
		{
			string regex = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
			return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
		}

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			return Lhs.ToString() + " LIKE " + Rhs.ToString();
		}
	}
}
