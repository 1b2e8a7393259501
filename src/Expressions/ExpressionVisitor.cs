/*
 * Base class for walking an expression tree with Expression.Accept. OnPreVisiting and
 * OnPostVisited bracket every node; the typed OnVisiting/OnVisited pair is called for the node's
 * own class, and a false from OnVisiting skips that node's children. Every hook visits
 * everything and does nothing by default, so a visitor overrides only the hooks it needs.
 */
namespace Sage.Common.Expressions
{
	/// <summary>
	/// Every hook has an empty body or returns true, so an unmodified instance lets a walk reach
	/// every child and acts on no node. A subclass overrides only the pairs it needs.
	/// </summary>
	public class ExpressionVisitor
	{
		/// <summary>
		/// This hook is typed as Expression, so an override here receives nodes of every kind and
		/// must test the node's class itself to act on only some of them.
		/// </summary>
		public virtual bool OnPreVisiting(Expression e) { return true; }
		public virtual void OnPostVisited(Expression e) { }

		/// <summary>
		/// Each typed OnVisiting runs before the node's children and the matching OnVisited runs
		/// after them. An override that uses both therefore sees the node's whole subtree visited
		/// between the two calls.
		/// </summary>
		public virtual bool OnVisiting(AndExpression e) { return true; }
		public virtual void OnVisited(AndExpression e) { }
		public virtual bool OnVisiting(AssignmentExpression e) { return true; }
		public virtual void OnVisited(AssignmentExpression e) { }
		public virtual bool OnVisiting(BetweenExpression e) { return true; }
		public virtual void OnVisited(BetweenExpression e) { }
		public virtual bool OnVisiting(CaseExpression e) { return true; }
		public virtual void OnVisited(CaseExpression e) { }
		public virtual bool OnVisiting(CompoundExpression e) { return true; }
		public virtual void OnVisited(CompoundExpression e) { }
		public virtual bool OnVisiting(DivideExpression e) { return true; }
		public virtual void OnVisited(DivideExpression e) { }
		/// <summary>
		/// No pair takes ComparisonOperatorExpression or BinaryOperatorExpression, so one override
		/// cannot catch a whole family of operators. Each concrete class, such as this one, has its
		/// own pair that must be overridden separately.
		/// </summary>
		public virtual bool OnVisiting(EqualsExpression e) { return true; }
		public virtual void OnVisited(EqualsExpression e) { }
		public virtual bool OnVisiting(FieldExpression e) { return true; }
		public virtual void OnVisited(FieldExpression e) { }
		public virtual bool OnVisiting(FunctionAccessExpression e) { return true; }
		public virtual void OnVisited(FunctionAccessExpression e) { }
		public virtual bool OnVisiting(GreaterThanExpression e) { return true; }
		public virtual void OnVisited(GreaterThanExpression e) { }
		public virtual bool OnVisiting(InExpression e) { return true; }
		public virtual void OnVisited(InExpression e) { }
		public virtual bool OnVisiting(LessThanExpression e) { return true; }
		public virtual void OnVisited(LessThanExpression e) { }
		/// <summary>
		/// The overload is chosen from the static type of the node that AcceptCore passes in.
		/// BooleanLiteralExpression and DateTimeLiteralExpression pass themselves as their own
		/// class, so overriding this pair does not reach those two literals even though they derive
		/// from LiteralExpression.
		/// </summary>
		public virtual bool OnVisiting(LiteralExpression e) { return true; }
		public virtual void OnVisited(LiteralExpression e) { }
		public virtual bool OnVisiting(MethodAccessExpression e) { return true; }
		public virtual void OnVisited(MethodAccessExpression e) { }
		public virtual bool OnVisiting(MultiplyExpression e) { return true; }
		public virtual void OnVisited(MultiplyExpression e) { }
		public virtual bool OnVisiting(NotExpression e) { return true; }
		public virtual void OnVisited(NotExpression e) { }
		public virtual bool OnVisiting(NotInExpression e) { return true; }
		public virtual void OnVisited(NotInExpression e) { }
		public virtual bool OnVisiting(NumericLiteralExpression e) { return true; }
		public virtual void OnVisited(NumericLiteralExpression e) { }
		public virtual bool OnVisiting(OrExpression e) { return true; }
		public virtual void OnVisited(OrExpression e) { }
		public virtual bool OnVisiting(PowerExpression e) { return true; }
		public virtual void OnVisited(PowerExpression e) { }
		public virtual bool OnVisiting(StringLiteralExpression e) { return true; }
		public virtual void OnVisited(StringLiteralExpression e) { }
		public virtual bool OnVisiting(TrinaryExpression e) { return true; }
		public virtual void OnVisited(TrinaryExpression e) { }
		public virtual bool OnVisiting(NotEqualExpression e) { return true; }
		public virtual void OnVisited(NotEqualExpression e) { }
		public virtual bool OnVisiting(LessThanOrEqualExpression e) { return true; }
		public virtual void OnVisited(LessThanOrEqualExpression e) { }
		public virtual bool OnVisiting(GreaterThanOrEqualExpression e) { return true; }
		public virtual void OnVisited(GreaterThanOrEqualExpression e) { }
		public virtual bool OnVisiting(LikeExpression e) { return true; }
		public virtual void OnVisited(LikeExpression e) { }
		public virtual bool OnVisiting(NotLikeExpression e) { return true; }
		public virtual void OnVisited(NotLikeExpression e) { }
		public virtual bool OnVisiting(PlusExpression e) { return true; }
		public virtual void OnVisited(PlusExpression e) { }
		public virtual bool OnVisiting(MinusExpression e) { return true; }
		public virtual void OnVisited(MinusExpression e) { }
		public virtual bool OnVisiting(RemainderExpression e) { return true; }
		public virtual void OnVisited(RemainderExpression e) { }
		public virtual bool OnVisiting(NegationExpression e) { return true; }
		public virtual void OnVisited(NegationExpression e) { }
		public virtual bool OnVisiting(ParenthesesExpression e) { return true; }
		public virtual void OnVisited(ParenthesesExpression e) { }
		public virtual bool OnVisiting(PropertyAccessExpression e) { return true; }
		public virtual void OnVisited(PropertyAccessExpression e) { }
		public virtual bool OnVisiting(DateTimeLiteralExpression e) { return true; }
		public virtual void OnVisited(DateTimeLiteralExpression e) { }
		/// <summary>
		/// BooleanLiteralExpression's AcceptCore walks children only when ChildrenCount is above
		/// zero, and it calls OnVisited even after OnVisiting returns false. For a literal with no
		/// children, the value returned here therefore changes nothing, and OnVisited still
		/// follows.
		/// </summary>
		public virtual bool OnVisiting(BooleanLiteralExpression e) { return true; }
		public virtual void OnVisited(BooleanLiteralExpression e) { }
	}
}
