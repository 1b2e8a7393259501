/*
 * Implements the less-than node of the expression tree. The base comparison class does the
 * evaluation and type checking. This class names the operator and supplies static
 * PrimitiveOperator overloads: comparables, integers, doubles, and a TimeSpan against a number.
 */
using System;

namespace Sage.Common.Expressions
{
	public class LessThanExpression : ComparisonOperatorExpression, ILessThanExpression
	{
		#region Constructors

		public LessThanExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar) :
			base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		#endregion // Constructors
		#region Overrides

		protected override string OperatorName
		{
			get { return "op_LessThan"; }
		}

		protected override string FriendlyOperatorName
		{
			get { return "'<'"; }
		}

		#endregion // Overrides
		#region Operators

		/// <summary>
		/// Null sorts below every value, mirroring the greater-than rules: a null left side gives
		/// true, a null right side gives false and both null gives false.
		/// </summary>
		public static bool PrimitiveOperator(IComparable lhs, object rhs)
		{
			if ( lhs == null && rhs == null ) { return false; } // <-- Shouldn't happen
			if ( lhs == null ) { return true; } // <--- Shouldn't happen
			if ( rhs == null ) { return false; } // <--- Shouldn't happen
			return lhs.CompareTo(rhs) < 0;
		}
		public static bool PrimitiveOperator(int lhs, int rhs)
		{
			return lhs < rhs;
		}
		public static bool PrimitiveOperator(double lhs, double rhs)
		{
			return lhs < rhs;
		}
		public static bool PrimitiveOperator(TimeSpan lhs, double rhs)
		{
			// Only whole days are compared: 2 days 23 hours against 3 is 2 < 3, which is true.
			return lhs.Days < rhs;
		}
		public static bool PrimitiveOperator(TimeSpan lhs, int rhs)
		{
			return lhs.Days < rhs;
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
			return Lhs.ToString() + " < " + Rhs.ToString();
        }
        #endregion
    }
}
