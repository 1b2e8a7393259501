/*
 * Remainder node. Like division, a zero divisor gives 0 when the DivByZeroIsZero quirk is set;
 * otherwise int operands throw DivideByZeroException and doubles give NaN.
 */
namespace Sage.Common.Expressions
{
	public class RemainderExpression : BinaryOperatorExpression
	{
		/// <summary>Initializes a new instance of the <see cref="RemainderExpression"/> class.</summary>
		public RemainderExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		/// <summary>Gets the CLR name of the operator method.</summary>
		protected override string OperatorName
		{
			get { return "op_Modulus"; }
		}

		/// <summary>Gets the friendly operator name.</summary>
		protected override string FriendlyOperatorName
		{
			get { return "'%'"; }
		}

		public static int PrimitiveOperator(int lhs, int rhs)
		{
			if (rhs == 0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0;
			}
			return lhs % rhs;
		}

		public static double PrimitiveOperator(int lhs, double rhs)
		{
			if (rhs == 0.0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			return lhs % rhs;
		}

		public static double PrimitiveOperator(double lhs, int rhs)
		{
			if (rhs == 0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			return lhs % rhs;
		}

		public static double PrimitiveOperator(double lhs, double rhs)
		{
			if (rhs == 0.0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			return lhs % rhs;
		}

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			return Lhs.ToString() + " % " + Rhs.ToString();
		}
	}
}
