/*
 * Implements the logical OR node. The base shortcut class takes its behaviour from the two
 * shortcut properties and Compare, and this class supplies OR's values for them, along with
 * visitor traversal and the text form.
 */
namespace Sage.Common.Expressions
{
	public class OrExpression : ShortcutConditionalOperatorExpression, IOrExpression
	{
		#region Constructors

		public OrExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		#endregion // Constructors
		#region Overrides

		protected override string OperatorName
		{
			get { return "'OR'"; }
		}

		/// <summary>
		/// Both shortcut values are true, matching OR's truth table: a true left operand already
		/// fixes the result at true.
		/// </summary>
		protected override bool ShortcutCondition
		{
			// (x OR y): only evaluate Rhs if false
			get { return true; }
		}

		protected override bool ShortcutValue
		{
			// (true OR x) == true, so ignore Rhs
			get { return true; }
		}

		protected override bool Compare(bool lhs, bool rhs)
		{
			// don't evaluate second term unless first is false
			return lhs || rhs;
		}

		#endregion // Overrides

		#region Accept Overrides

		/// <summary>
		/// Children are visited only when OnVisiting returns true, but OnVisited is always called.
		/// </summary>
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
			return Lhs.ToString() + " OR " + Rhs.ToString();
        }
        #endregion
    }
}
