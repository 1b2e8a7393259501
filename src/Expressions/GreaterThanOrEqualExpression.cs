/*
 * Implements the '>=' node of the expression tree, with the operator overloads of GreaterThanExpression;
 * nulls sort below every value and two nulls are equal.
 */
using System;

namespace Sage.Common.Expressions
{
	/// <summary>
	/// The '&gt;=' operator node; the PrimitiveOperator overloads below cover the built-in operand
	/// pairs.
	/// </summary>
	public class GreaterThanOrEqualExpression : ComparisonOperatorExpression
	{
		#region Constructors

		public GreaterThanOrEqualExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar) :
			base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		#endregion // Constructors
		#region Overrides

		/// <summary>op_GreaterThanOrEqual is the method name C# gives a user-defined &gt;= operator.</summary>
		protected override string OperatorName
		{
			get { return "op_GreaterThanOrEqual"; }
		}

		protected override string FriendlyOperatorName
		{
			get { return "'>='"; }
		}

		#endregion // Overrides
		#region Operators

		/// <summary>
		/// Operands that are both non-null are compared with lhs.CompareTo(rhs), and a zero result
		/// (equal) also counts as true.
		/// </summary>
		public static bool PrimitiveOperator(IComparable lhs, object rhs)
		{
			if ( lhs == null && rhs == null ) { return true; }
			if ( lhs == null ) { return false; }
			if ( rhs == null ) { return true; }
			return lhs.CompareTo(rhs) >= 0;
		}
		public static bool PrimitiveOperator(int lhs, int rhs)
		{
			return lhs >= rhs;
		}
		public static bool PrimitiveOperator(double lhs, double rhs)
		{
			return lhs >= rhs;
		}
		/// <summary>
		/// A TimeSpan compares by its whole Days component only, so hours are dropped: 1 day 23
		/// hours against 1.5 gives 1 &gt;= 1.5, which is false.
		/// </summary>
		public static bool PrimitiveOperator(TimeSpan lhs, double rhs)
		{
			return lhs.Days >= rhs;
		}
		public static bool PrimitiveOperator(TimeSpan lhs, int rhs)
		{
			return lhs.Days >= rhs;
		}

		#endregion // Operators

		#region Accept Overrides

		/// <summary>
		/// Children are visited only when OnVisiting returns true and there are children, but
		/// OnVisited runs either way.
		/// </summary>
		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		#endregion

		#region ToString Override
		/// <summary>
		/// Operand texts are joined without parentheses, so grouping survives only through
		/// ParenthesesExpression operands.
		/// </summary>
		public override string ToString()
		{
			return Lhs.ToString() + " >= " + Rhs.ToString();
		}
		#endregion
	}
}
