/*
 * Assigns the value of the right-hand expression to a field, property or symbol on the left.
 * CheckTypes validates the target and records its type in _oType. Evaluate runs that check on
 * first use, then converts each right-hand value to the recorded type before storing it through
 * the target. The visitor walk and text form follow the other binary expressions.
 */
using System;

namespace Sage.Common.Expressions
{
    /*
	 *					AssignmentExpression
	 *						|
	 *					0..* Children
	 *						|
	 *		:=				------------
	 *						|			|
	 *					Field Expression |
	 *						OR* Symbol   |
	 *									 |
	 *					Expression ------|
	 */
	public class AssignmentExpression : BinaryExpression, IAssignmentExpression
	{
        public AssignmentExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar) 
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

        /// <summary>
        /// Target type recorded by the last fully successful CheckTypes; it stays null until then,
        /// which is how Evaluate knows to run the check first.
        /// </summary>
        Type _oType;
		public override object Evaluate(IExpressionEnvironment env)
		{
            if (_oType == null)
                CheckTypes(env);

			object rhs = RValue.Evaluate(env); // Convert type if need be (null)

            // The converted value, not the raw right-hand result, is both stored through the
            // target and returned to the caller.
            object val = CustomBinder.Current.ChangeType(rhs, _oType, null);

            this.Field.SetValue(val, env);

            // Do not return the field value. Consider a field with a SetField method as an example.
            // The programmer, when writing a Set method, expects the value that was passed to it, not the result of the get method
			return val;
		}

		public override Type CheckTypes(IExpressionEnvironment env)
		{
			// Only fields, properties or symbols can be assigned to
            if ((this.Lhs is IAssignableExpression) == false)
                throw new ExpressionTypeException("Cannot assign a value to this expression. Values can only be assigned to fields or properties.", this);

			// Checks for a Pre-Existing symbol presence
            Type oType = this.Field.CheckTypes(env);

			// Compatibility is tested from the right-hand type to the target type; a failure
			// throws before _oType is set, so a later Evaluate repeats the whole check.
			Type rhs = RValue.CheckTypes(env);
            if (CustomBinder.CanChangeType(oType, rhs) == false)
            {
                throw new ExpressionTypeException("Cannot assign a value of type '" + rhs.FullName + "' to a field of type '" + oType.FullName + "'.", this);
            }

            // Read-only targets are rejected with a message that names a field, then a property,
            // then any other expression, following that order of type tests.
            IReadOnlyAssignableExpression rexpr = this.Field as IReadOnlyAssignableExpression;

            if (rexpr != null && rexpr.CheckReadOnly(env))
            {
                IFieldExpression fexpr = this.Field as IFieldExpression;
                if (fexpr != null)
                {
                    throw new ExpressionTypeException("Cannot assign a value to '" + fexpr.FieldName + "' - field is read only.", this);
                }
                else
                {
                    IPropertyExpression pexpr = this.Field as IPropertyExpression;
                    if (pexpr != null)
                    {
                        throw new ExpressionTypeException("Cannot assign a value to '" + pexpr.PropertyName + "' - property is read only.", this);

                    }
                    else
                    {
                        throw new ExpressionTypeException("Cannot assign a value to '" + Field.ToString() + "' - expression is read only.", this);
                    }
                }
            }
            
			// _oType is stored only after every check passes, and the method returns the
			// target's type, the type of the converted value that Evaluate returns.
			_oType = oType;
			return oType;
		}

        public IAssignableExpression Field
        {
            get
            {
                return this.Lhs as IAssignableExpression;
            }
        }
        public IExpression RValue
        {
            get
            {
                return this.Rhs;
            }
        }
        #region Accept Override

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
            return Field.ToString() + " := " + RValue.ToString();
        }

        #endregion
    }
}
