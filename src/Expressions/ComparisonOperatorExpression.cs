/*
 * Base of the comparison nodes. Binding and evaluation are the binary operator's; this class adds
 * the tolerance within which two doubles count as equal.
 */
namespace Sage.Common.Expressions
{
	public abstract class ComparisonOperatorExpression : BinaryOperatorExpression
	{
		/// <summary>Doubles closer together than this are equal.</summary>
		protected static readonly double _dSmallValue = 1e-9;

		public ComparisonOperatorExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}
	}
}
