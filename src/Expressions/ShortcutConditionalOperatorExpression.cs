/*
 * Evaluates boolean operators that may skip the right operand. Subclasses choose which left value
 * settles the result and what that result is. CheckTypes requires both operands to be bool, so the
 * casts in Evaluate hold.
 */
using System;

namespace Sage.Common.Expressions
{
    public abstract class ShortcutConditionalOperatorExpression : BinaryExpression
    {
        public ShortcutConditionalOperatorExpression(
            IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar) :
            base(lhs, rhs, startLine, startChar, endLine, endChar)
        { }

        public override object  Evaluate(IExpressionEnvironment env)
        {
            bool lhsValue = (bool)Lhs.Evaluate(env);
            // For example, if ShortcutCondition is false and ShortcutValue is false, a false left
            // side returns false and Rhs is never evaluated.
            if(lhsValue == ShortcutCondition)
                return ShortcutValue;
            bool rhsValue = (bool)Rhs.Evaluate(env);
            return Compare(lhsValue, rhsValue);
        }

        public override Type CheckTypes(IExpressionEnvironment env)
        {
            Type lhsType = Lhs.CheckTypes(env);
            Type rhsType = Rhs.CheckTypes(env);

            // Both operand types are computed before this check, so the error message names both
            // of them.
            if (lhsType != typeof(bool) || rhsType != typeof(bool))
                throw new ExpressionTypeException(OperatorName + " is not defined for objects of type " + 
                    lhsType.FullName + " and " + rhsType.FullName, this);
            return typeof(bool);
        }
        protected abstract string OperatorName { get; }

        protected abstract bool ShortcutCondition { get; }

        protected abstract bool ShortcutValue { get; }

        protected abstract bool Compare(bool lhs, bool rhs);
    }
}
