/*
 * Inequality comparison node, the negation of EqualsExpression: two nulls are not unequal, exactly
 * one null is, and other values are converted to the operand types of the chosen operator.
 */
using System;

namespace Sage.Common.Expressions
{
	public class NotEqualExpression : ComparisonOperatorExpression
	{
		#region Constructors
		/// <summary>Initializes a new instance of the <see cref="NotEqualExpression"/> class.</summary>
		public NotEqualExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}
		#endregion
		#region Standard Methods
		/// <summary>Evaluates this expression using the supplied <see cref="IExpressionEnvironment"/>.</summary>
		public override object Evaluate(IExpressionEnvironment env)
		{
			if (_oOperatorMethod == null)
				CheckTypes(env);

			object lhs = Lhs.Evaluate(env);
			object rhs = Rhs.Evaluate(env);
			if (lhs == null || rhs == null)
				return lhs != rhs;

			lhs = CustomBinder.Current.ChangeType(lhs, _oLhsType, null);
			rhs = CustomBinder.Current.ChangeType(rhs, _oRhsType, null);
			if (_oMethodInvoker == null)
				_oMethodInvoker = FastMethodInvokerFactory.GetFastMethodInvoker(_oOperatorMethod);
			return _oMethodInvoker.Invoke(null, new object[] { lhs, rhs });
		}

		protected override string OperatorName
		{
			get { return "op_Inequality"; }
		}

		public static bool DefPrimitiveOperator(object lhs, object rhs)
		{
			return !object.Equals(lhs, rhs);
		}

		/// <summary>Evaluates the int.</summary>
		public static bool PrimitiveOperator(int lhs, int rhs)
		{
			return lhs != rhs;
		}

		/// <summary>Evaluates the double.</summary>
		public static bool PrimitiveOperator(double lhs, double rhs)
		{
			return !(Math.Abs(lhs - rhs) < _dSmallValue);
		}

		/// <summary>Evaluates the enum.</summary>
		public static bool PrimitiveOperator(Enum lhs, Enum rhs)
		{
			return !lhs.Equals(rhs);
		}
		#endregion

		#region Visitor Pattern

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}
		#endregion

		#region Miscellaneous

		/// <summary>Returns the text of this expression, which parses back to an identical expression.</summary>
		public override string ToString()
		{
			return Lhs.ToString() + " <> " + Rhs.ToString();
		}
		#endregion
	}
}
