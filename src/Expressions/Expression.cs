/*
 * Abstract base for nodes of an expression tree. Each node records its start and end position in
 * the source text and owns a child list that is only created when first asked for. Subclasses
 * supply evaluation, type checking and AcceptCore. Accept asks the visitor's OnPreVisiting whether
 * to descend, and calls OnPostVisited whether or not it did.
 */
using System;

namespace Sage.Common.Expressions
{
	public abstract class Expression : IExpression
	{
		private Expressions _oChildren;

		/// <summary>Text position of the expression in the source expression text</summary>
		private int _iStartLine;
		private int _iStartChar;
		private int _iEndLine;
		private int _iEndChar;

		public Expression(int startLine, int startChar, int endLine, int endChar) {
			_iStartLine = startLine;
			_iStartChar = startChar;
			_iEndLine = endLine;
			_iEndChar = endChar;
		}


		public abstract object Evaluate(IExpressionEnvironment env);
		public abstract Type CheckTypes(IExpressionEnvironment env);
		protected abstract void AcceptCore(ExpressionVisitor visitor);


		public virtual void Reset() {
			Expressions.Reset(this.Children);
		}


		/// <summary>
		/// Reading Children allocates the list, so code that only needs a count should use
		/// ChildrenCount, which never allocates.
		/// </summary>
		public IExpressions Children {
			get {
				if ( _oChildren == null )
					_oChildren = new Expressions();
				return _oChildren;
			}
		}

		public int ChildrenCount {
			get {
				if ( _oChildren != null )
					return _oChildren.Count;
				return 0;
			}
		}


		public int StartLine {
			get { return this._iStartLine; }
		}

		public int StartCharacter {
			get { return this._iStartChar; }
		}

		public int EndLine {
			get { return this._iEndLine; }
		}

		public int EndCharacter {
			get { return this._iEndChar; }
		}


		/// <summary>
		/// By default a node carries no state: the getter returns null and the setter discards the
		/// value.
		/// </summary>
		public virtual object State {
			get { return null; }
			set {; }
		}


		public void Accept(ExpressionVisitor visitor) {
			// If the visitor wants us to continue visiting, visit our nodes
			if ( visitor.OnPreVisiting(this) ) {
				AcceptCore(visitor);
			}
			visitor.OnPostVisited(this);
		}

		/// <summary>
		/// A null list visits nothing. Each item is cast to Expression, so every child visited this
		/// way must derive from this class.
		/// </summary>
		public void AcceptChildren(ExpressionVisitor visitor, IExpressions list) {
			if ( list != null ) {
				for ( int i = 0; i < list.Count; ++i ) {
					((Expression)list[i]).Accept(visitor);
				}
			}
		}
	}
}
