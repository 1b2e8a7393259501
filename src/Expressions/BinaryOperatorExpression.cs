/*
 * Binary operator expressions pick the method that computes their result by reflection, cache it
 * on the instance, and call it on each evaluation. CheckTypes looks in three places, in order: a
 * PrimitiveOperator overload on the expression class or its bases, then a named operator method on
 * the left operand's type or its bases, then a DefPrimitiveOperator overload. Evaluate converts
 * both operand values to the chosen method's parameter types and calls it through a cached fast
 * invoker. PowerExpression and DivideExpression supply the overloads, and division can return zero
 * for a zero divisor when a quirks flag is set.
 */
using System;
using System.Reflection;

namespace Sage.Common.Expressions {

	public abstract class BinaryOperatorExpression : BinaryExpression {
		public BinaryOperatorExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar): base(lhs, rhs, startLine, startChar, endLine, endChar) {
		}

		public override object Evaluate(IExpressionEnvironment env) {
			// Evaluate can run without an earlier CheckTypes call, so the method is resolved here
			// on first use; later calls reuse the cached method.
			if (_oOperatorMethod == null) {
				CheckTypes(env);
			}
			// Operand values are converted to the resolved parameter types; for '^' with operands
			// 2 and 3, both ints become doubles to fit PrimitiveOperator(double, double).
			object left = CustomBinder.Current.ChangeType(Lhs.Evaluate(env), _oLhsType, null);
			object right = CustomBinder.Current.ChangeType(Rhs.Evaluate(env), _oRhsType, null);
			if (_oMethodInvoker == null) {
				_oMethodInvoker = FastMethodInvokerFactory.GetFastMethodInvoker(_oOperatorMethod);
			}
			// The expression itself is passed as the call target, which a static operator ignores.
			return _oMethodInvoker.Invoke(this, new object[] { left, right });
		}

		public override Type CheckTypes(IExpressionEnvironment env) {
			Type lhsType = Lhs.CheckTypes(env);
			Type rhsType = Rhs.CheckTypes(env);
			Type type = GetType();
			// The custom binder picks the overload that best fits both operand types, searching
			// from the concrete class up to its bases.
			while (_oOperatorMethod == null && type != typeof(object)) {
				_oOperatorMethod = type.GetMethod("PrimitiveOperator", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public, CustomBinder.Current, new Type[] { lhsType, rhsType }, null);
				type = type.BaseType;
			}
			// This search runs only when OperatorName is not null; PowerExpression keeps the null
			// default, so it skips straight to the DefPrimitiveOperator search.
			if (_oOperatorMethod == null && OperatorName != null) {
				type = lhsType;
				while (_oOperatorMethod == null && type != null && type != typeof(object)) {
					_oOperatorMethod = type.GetMethod(OperatorName, BindingFlags.Static | BindingFlags.Public, CustomBinder.Current, new Type[] { lhsType, rhsType }, null);
					type = type.BaseType;
				}
			}
			if (_oOperatorMethod == null) {
				type = GetType();
				while (_oOperatorMethod == null && type != typeof(object)) {
					_oOperatorMethod = type.GetMethod("DefPrimitiveOperator", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public, CustomBinder.Current, new Type[] { lhsType, rhsType }, null);
					type = type.BaseType;
				}
			}
			if (_oOperatorMethod == null) {
				throw new ExpressionTypeException(FriendlyOperatorName + " is not defined for objects of type " + lhsType.FullName + " and " + rhsType.FullName, this);
			}
			// The parameter types saved here drive the conversions in Evaluate, and the return
			// type becomes the expression's static type.
			ParameterInfo[] pi = _oOperatorMethod.GetParameters();
			_oLhsType = pi[0].ParameterType;
			_oRhsType = pi[1].ParameterType;
			return _oOperatorMethod.ReturnType;
		}

		protected virtual string OperatorName {
			get { return null; }
		}
		protected virtual string FriendlyOperatorName {
			get { return null; }
		}

		protected MethodInfo _oOperatorMethod;
		protected IFastMethodInvoker _oMethodInvoker;
		protected Type _oLhsType;
		protected Type _oRhsType;
	}

	public class PowerExpression : BinaryOperatorExpression, IPowerExpression {
		public PowerExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar): base(lhs, rhs, startLine, startChar, endLine, endChar) {
		}
		protected override string FriendlyOperatorName {
			get { return "'^'"; }
		}
		public static double PrimitiveOperator(double lhs, double rhs) {
			return Math.Pow(lhs, rhs);
		}
		/// <summary>
		/// Children are skipped when OnVisiting returns false or there are none, but OnVisited is
		/// called in every case.
		/// </summary>
		protected override void AcceptCore(ExpressionVisitor visitor) {
			if (visitor.OnVisiting(this) && ChildrenCount > 0) {
				AcceptChildren(visitor, Children);
			}
			visitor.OnVisited(this);
		}
		public override string ToString() {
			return Lhs.ToString() + " ^ " + Rhs.ToString();
		}
	}

	public class DivideExpression : BinaryOperatorExpression, IDivideExpression {
		public DivideExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar): base(lhs, rhs, startLine, startChar, endLine, endChar) {
		}
		protected override string OperatorName {
			get { return "op_Division"; }
		}
		protected override string FriendlyOperatorName {
			get { return "'/'"; }
		}
		/// <summary>
		/// With DivByZeroIsZero set, 7 / 0 returns 0; without it the int division throws. Integer
		/// division truncates, so 7 / 2 gives 3.
		/// </summary>
		public static int PrimitiveOperator(int lhs, int rhs) {
			if (rhs == 0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0;
			}
			return lhs / rhs;
		}
		public static double PrimitiveOperator(int lhs, double rhs) {
			if (rhs == 0.0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			return lhs / rhs;
		}
		public static double PrimitiveOperator(double lhs, int rhs) {
			if (rhs == 0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			return lhs / rhs;
		}
		/// <summary>
		/// Without the quirks flag, a zero double divisor gives infinity or NaN rather than an
		/// exception.
		/// </summary>
		public static double PrimitiveOperator(double lhs, double rhs) {
			if (rhs == 0.0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			return lhs / rhs;
		}
		/// <summary>
		/// Only whole days are used, so a 36-hour span divided by 2.0 gives 1 / 2.0 = 0.5.
		/// </summary>
		public static double PrimitiveOperator(TimeSpan lhs, double rhs) {
			if (rhs == 0.0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			return lhs.Days / rhs;
		}
		public static double PrimitiveOperator(DateTime lhs, double rhs) {
			if (rhs == 0.0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			// The date's ticks are read as a span, so the dividend is the whole days elapsed since
			// DateTime's tick origin.
			return new TimeSpan(lhs.Ticks).Days / rhs;
		}
		public static double PrimitiveOperator(DateTime lhs, int rhs) {
			if (rhs == 0 && (ExpressionLibrary.QuirksProcessing & QuirksProcessing.DivByZeroIsZero) != 0) {
				return 0.0;
			}
			return new TimeSpan(lhs.Ticks).Days / (double)rhs;
		}
		protected override void AcceptCore(ExpressionVisitor visitor) {
			if (visitor.OnVisiting(this) && ChildrenCount > 0) {
				AcceptChildren(visitor, Children);
			}
			visitor.OnVisited(this);
		}
		public override string ToString() {
			return Lhs.ToString() + " / " + Rhs.ToString();
		}
	}
}
