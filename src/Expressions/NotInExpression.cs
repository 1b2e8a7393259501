/*
 * The "NOT IN" form reuses InExpression's construction, type checking and matching, and negates
 * the Boolean result. For example, a null test value with no null item gives true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Sage.Common.Expressions
{
	public class NotInExpression : InExpression, INotInExpression
	{
		public NotInExpression(IExpression target, IExpression[] list, int startLine, int startChar, int endLine, int endChar)
			: base(target, list, startLine, startChar, endLine, endChar) {
		}


		public override object Evaluate(IExpressionEnvironment env) {
			// The cast holds because the base Evaluate returns only true or false.
			bool bBaseResult = (bool)base.Evaluate(env);
			return !bBaseResult;
		}


		/// <summary>
		/// Repeated here so that the visitor calls are compiled with this typed as NotInExpression,
		/// which lets overload resolution pick a visitor method specific to it where one exists.
		/// </summary>
		protected override void AcceptCore(ExpressionVisitor visitor) {
			if ( visitor.OnVisiting(this) && this.ChildrenCount > 0 )
				AcceptChildren(visitor, this.Children);
			visitor.OnVisited(this);
		}


		public override string ToString() {
			StringBuilder oBuilder = new StringBuilder();
			oBuilder.Append(TestExpression.ToString());
			oBuilder.Append(" NOT IN (");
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
