/*
 * Implements the logical AND node by giving the base shortcut class AND's shortcut values and
 * combining rule, along with visitor traversal and the text form.
 */
namespace Sage.Common.Expressions
{
	public class AndExpression : ShortcutConditionalOperatorExpression, IAndExpression
	{

		#region Constructors

		public AndExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
			: base(lhs, rhs, startLine, startChar, endLine, endChar)
		{
		}

		#endregion // Constructors
		#region Overrides
		protected override string OperatorName
		{
			get { return "'AND'"; }
		}

		/// <summary>
		/// Both shortcut values are false, matching AND's truth table: a false left operand already
		/// fixes the result at false.
		/// </summary>
		protected override bool ShortcutCondition
		{
			// (x AND y): only evaluate Rhs if true
			get { return false; }
		}

		protected override bool ShortcutValue
		{
			// (false AND x) == false, so ignore Rhs
			get { return false; }
		}
		#endregion // Overrides

		#region Implementations

		protected override bool Compare(bool lhs, bool rhs)
		{
			// don't evaluate second term unless first is true
			return lhs && rhs;
		}

		#endregion

		#region Accept Overrides

		/// <summary>
		/// OnVisited runs even when OnVisiting declines and the children are skipped.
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
			return Lhs.ToString() + " AND " + Rhs.ToString();
        }
        #endregion
    }
}
