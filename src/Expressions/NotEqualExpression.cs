/*
 * Inequality comparison node, the negation of EqualsExpression: two nulls are not unequal, exactly
 * one null is, and other values are converted to the operand types of the chosen operator.
 */
using System;

namespace Sage.Common.Expressions
{
	public class NotEqualExpression : ComparisonOperatorExpression
	{
		public NotEqualExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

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
			return lhs != rhs;
		}

		public static bool PrimitiveOperator(int lhs, int rhs)
		{
			return lhs != rhs;
		}

		public static bool PrimitiveOperator(double lhs, double rhs)
		{
			return !(Math.Abs(lhs - rhs) < _dSmallValue);
		}

		public static bool PrimitiveOperator(Enum lhs, Enum rhs)
		{
			return !lhs.Equals(rhs);
		}

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			return Lhs.ToString() + " <> " + Rhs.ToString();
		}
	}
}
