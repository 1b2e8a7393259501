/*
 * Represents one branch of a case choice: an optional test plus the expression the branch yields.
 * Both live in the Children list, and the properties read them back by position, so the child
 * order set by the constructor must hold.
 */
using System;

namespace Sage.Common.Expressions
{
    /*
	 *					CaseExpression
	 *						|
	 *					0..*Children
	 *						|
	 *		IF-nothing+THEN ---OR--- *
	 *						|
	 *						+-0: TestValue
	 *						|
	 *						+-1..*: True Value
	 *
	 */
	public class CaseExpression : Expression, ICaseExpression
	{
		#region Constructors

		public CaseExpression(IExpression test, IExpression trueExp, int startLine, int startChar, int endLine, int endChar) : 
			base(startLine, startChar, endLine, endChar)
		{
            // A null test leaves a single child, which TestExpression reads as the default branch;
            // with a test there are two children, test first.
            if (test != null)
            {
    			Children.Add(test);
            }
			Children.Add(trueExp);
		}

		#endregion // Constructors
		#region Evaluation

		public override object Evaluate(IExpressionEnvironment env)
		{
			return this.MatchingExpression.Evaluate(env);
		}

		#endregion // Evaluation
		#region Type Checking

		/// <summary>
		/// The result expression is type checked first, then the test's type is returned (null for
		/// a default branch), so callers get the test type rather than the result type.
		/// </summary>
		public override Type CheckTypes(IExpressionEnvironment env)
		{
			MatchingExpression.CheckTypes(env);
			if ( TestExpression != null )
				return TestExpression.CheckTypes(env); // Should be a bool
			return null;
		}

		#endregion // Type Checking

		#region Properties

		public IExpression TestExpression
		{
			get
			{
				// Position 0 is a test only when there are exactly two children; a lone child is
				// the branch value itself.
				return Children.Count == 2 ? Children[0] : null;
			}
		}
		public IExpression MatchingExpression
		{
			get
			{
				return Children[Children.Count-1];
			}
		}

		#endregion Properties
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
			if(TestExpression==null)
			{
				return "default: " + MatchingExpression.ToString();
			}
			else
			{
				return "case " + TestExpression.ToString() + ": " + MatchingExpression.ToString();
			}
		}

		#endregion
	}
}
