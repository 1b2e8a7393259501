/*
 * Addition node: numbers add (int with int stays int, anything with a double gives double),
 * strings concatenate, and a number added to a date counts days. Other pairs, such as a date and
 * a TimeSpan, use the type's own op_Addition.
 */
using System;

namespace Sage.Common.Expressions
{
	public class PlusExpression : BinaryOperatorExpression
	{
		/// <summary>Initializes a new instance of the <see cref="PlusExpression"/> class.</summary>
		public PlusExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		/// <summary>Gets the CLR name of the operator method.</summary>
		protected override string OperatorName
		{
			get { return "op_Addition"; }
		}

		/// <summary>Gets the friendly operator name.</summary>
		protected override string FriendlyOperatorName
		{
			get { return "'+'"; }
		}

		public static int PrimitiveOperator(int lhs, int rhs)
		{
			return lhs + rhs;
		}

		public static double PrimitiveOperator(int lhs, double rhs)
		{
			return lhs + rhs;
		}

		public static double PrimitiveOperator(double lhs, int rhs)
		{
			return lhs + rhs;
		}

		public static double PrimitiveOperator(double lhs, double rhs)
		{
			return lhs + rhs;
		}

		public static string PrimitiveOperator(string lhs, string rhs)
		{
			return lhs + rhs;
		}

		public static DateTime PrimitiveOperator(DateTime lhs, double rhs)
		{
			return lhs.AddDays(rhs);
		}

		public static DateTime PrimitiveOperator(DateTime lhs, int rhs)
		{
			return lhs.AddDays(rhs);
		}

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			return Lhs.ToString() + " + " + Rhs.ToString();
		}
	}
}
