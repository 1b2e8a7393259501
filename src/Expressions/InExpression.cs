/*
 * Represents "test IN (item, ...)". The test expression is always Children[0], and the items
 * follow it in source order, so the child list matches the text. The items are also kept in their
 * own list. Evaluate converts each item to the runtime type of the test value and returns true at
 * the first equal item. CheckTypes requires every item type to be convertible to the test type and
 * yields Boolean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Sage.Common.Expressions
{
	public class InExpression : Expression, IInExpression
	{
		private IExpressions _oList;


		public InExpression(IExpression target, IExpression[] list, int startLine, int startChar, int endLine, int endChar)
			: base(startLine, startChar, endLine, endChar) {
			// Want children to be in the order of the expression
			Children.Add(target);
			// The items also go into a separate list so that List can skip the test expression at
			// index 0. A null list leaves it empty, and Evaluate then returns false.
			this._oList = new Expressions();
			if ( list != null ) {
				foreach ( IExpression oItem in list ) {
					Children.Add(oItem);
					this._oList.Add(oItem);
				}
			}
		}


		public override object Evaluate(IExpressionEnvironment env) {
			// The test value is evaluated once. Items are evaluated in order, and evaluation stops
			// at the first match.
			object oTestValue = TestExpression.Evaluate(env);
			foreach ( IExpression oItem in this.List ) {
				object oItemValue = oItem.Evaluate(env);
				// A null test value matches only an item that also evaluates to null.
				if ( oTestValue == null ) {
					if ( oItemValue == null )
						return true;
					continue;
				}
				// Converting the item to the test value's type lets different numeric types
				// compare: a test value of 5L with an item of 5 becomes 5L, and Equals returns
				// true. A null item becomes the type's default, so it matches a test value of 0. A
				// failed conversion throws instead of counting as no match.
				object oConvertedItemValue = CustomBinder.Current.ChangeType(oItemValue, oTestValue.GetType(), null);
				if ( oTestValue == null && oConvertedItemValue == null )
					return true;
				else if ( oTestValue != null && oConvertedItemValue != null && oTestValue.Equals(oConvertedItemValue) )
					return true;
			}
			return false;
		}

		public override Type CheckTypes(IExpressionEnvironment env) {
			Type oTestValueType = TestExpression.CheckTypes(env);
			foreach ( IExpression oItem in List ) {
				Type oItemValueType = oItem.CheckTypes(env);
				if ( !CustomBinder.CanChangeType(oTestValueType, oItemValueType) ) {
					throw new ExpressionTypeException("In-list type mismatch - cannot use list item type '" + oItemValueType.FullName + "' with operand type '"
						+ oTestValueType.FullName + "'", this);
				}
			}
			return typeof(System.Boolean);
		}


		public IExpression TestExpression {
			get { return Children[0]; }
		}

		public IExpressions List {
			get { return _oList; }
		}


		protected override void AcceptCore(ExpressionVisitor visitor) {
			if ( visitor.OnVisiting(this) && this.ChildrenCount > 0 )
				AcceptChildren(visitor, this.Children);
			visitor.OnVisited(this);
		}


		public override string ToString() {
			StringBuilder oBuilder = new StringBuilder();
			oBuilder.Append(TestExpression.ToString());
			oBuilder.Append(" IN (");
			// The flag turns true after the first item, so ", " is written only between items.
			bool bFirst = false;
			foreach ( IExpression oItem in List ) {
				if ( bFirst )
					oBuilder.Append(", ");
				else
					bFirst = true;
				oBuilder.Append(oItem.ToString());
			}
			oBuilder.Append(")");
			return oBuilder.ToString();
		}
	}
}
