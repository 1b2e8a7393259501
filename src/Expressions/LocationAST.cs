/*
 * An ANTLR tree node that also records the line and column of the token it was built from. When it
 * is initialized from another LocationAST, that node's start position is copied. The end line and
 * column are never filled in by initialization; only their setters change them.
 */
using antlr;
using antlr.collections;

namespace Sage.Common.Expressions
{
	public class LocationAST : CommonAST
	{
		private int _iColumn;
		private int _iLine;
		private int _iEndColumn;
		private int _iEndLine;

		public override void initialize(IToken tok) {
			base.initialize(tok);

			_iLine = tok.getLine();
			_iColumn = tok.getColumn();
		}

		public override void initialize(AST t) {
			base.initialize(t);

			// When the source node is a plain AST, the position fields are left as they were.
			LocationAST other = t as LocationAST;
			if ( other != null ) {
				_iLine = other.Line;
				_iColumn = other.Column;
			}
		}


		public int Line {
			get { return _iLine; }
			set { _iLine = value; }
		}

		public int Column {
			get { return _iColumn; }
			set { _iColumn = value; }
		}

		public int EndLine {
			get { return _iEndLine; }
			set { _iEndLine = value; }
		}

		public int EndColumn {
			get { return _iEndColumn; }
			set { _iEndColumn = value; }
		}
	}
}
