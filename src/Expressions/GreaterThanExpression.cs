/*
 * Implements the greater-than node of the expression tree. The base comparison class does the
 * evaluation and type checking. This class supplies the operator names and a set of static
 * PrimitiveOperator overloads: comparables, integers, doubles, and a TimeSpan against a number. It
 * also handles visitor traversal and the text form.
 */
using System;

namespace Sage.Common.Expressions
{
	public class GreaterThanExpression : ComparisonOperatorExpression, IGreaterThanExpression
	{
		#region Constructors

		public GreaterThanExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar) :
			base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		#endregion // Constructors
		#region Overrides

		/// <summary>
		/// op_GreaterThan is the method name C# gives a user-defined &gt; operator.
		/// </summary>
		protected override string OperatorName
		{
			get { return "op_GreaterThan"; }
		}

		protected override string FriendlyOperatorName
		{
			get { return "'>'"; }
		}

		#endregion // Overrides
		#region Operators

		public static bool PrimitiveOperator(IComparable lhs, object rhs)
		{
			// With an IComparable, null sorts below every value: both null gives false, a null
			// left side gives false and a null right side gives true.
			if ( lhs == null && rhs == null ) { return false; } // <-- Shouldn't happen
			if ( lhs == null ) { return false; } // <--- Shouldn't happen
			if ( rhs == null ) { return true; } // <--- Shouldn't happen
			return lhs.CompareTo(rhs) > 0;
		}
		public static bool PrimitiveOperator(int lhs, int rhs)
		{
			return lhs > rhs;
		}
		public static bool PrimitiveOperator(double lhs, double rhs)
		{
			return lhs > rhs;
		}
		public static bool PrimitiveOperator(TimeSpan lhs, double rhs)
		{
			// Only the whole-day part of the span counts: 1 day 20 hours against 1 is 1 > 1, which
			// is false.
			return lhs.Days > rhs;
		}
		public static bool PrimitiveOperator(TimeSpan lhs, int rhs)
		{
			return lhs.Days > rhs;
		}

		#endregion // Operators

		#region Accept Overrides

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if(visitor.OnVisiting(this))
			{
				if(ChildrenCount>0)
				{
					AcceptChildren(visitor, Children);
				}
			}
			visitor.OnVisited(this);
		}

		#endregion

		#region ToString Override
        public override string ToString()
		{
			return Lhs.ToString() + " > " + Rhs.ToString();
        }
        #endregion
    }
}
