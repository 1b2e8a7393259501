/*
 * Subtraction node: numbers subtract (int with int stays int, anything with a double gives
 * double), and a number taken from a date counts days. A date minus a date gives a TimeSpan
 * through DateTime's own op_Subtraction.
 */
using System;

namespace Sage.Common.Expressions
{
	public class MinusExpression : BinaryOperatorExpression
	{
		/// <summary>Initializes a new instance of the <see cref="MinusExpression"/> class.</summary>
		public MinusExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		/// <summary>Gets the CLR name of the operator method.</summary>
		protected override string OperatorName
		{
			get { return "op_Subtraction"; }
		}

		/// <summary>Gets the friendly operator name.</summary>
		protected override string FriendlyOperatorName
		{
			get { return "'-'"; }
		}

		public static int PrimitiveOperator(int lhs, int rhs)
		{
			return lhs - rhs;
		}

		public static double PrimitiveOperator(int lhs, double rhs)
		{
			return lhs - rhs;
		}

		public static double PrimitiveOperator(double lhs, int rhs)
		{
			return lhs - rhs;
		}

		public static double PrimitiveOperator(double lhs, double rhs)
		{
			return lhs - rhs;
		}

		public static DateTime PrimitiveOperator(DateTime lhs, double rhs)
		{
			return lhs.AddDays(-rhs);
		}

		public static DateTime PrimitiveOperator(DateTime lhs, int rhs)
		{
			return lhs.AddDays(-rhs);
		}

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			return Lhs.ToString() + " - " + Rhs.ToString();
		}
	}
}
