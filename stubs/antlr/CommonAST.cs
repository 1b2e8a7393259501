// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using antlr.collections;

namespace antlr
{
	public class CommonAST : AST
	{
		private int _type;
		private string _text;
		private AST _down;
		private AST _right;

		public virtual void initialize(IToken tok)
		{
			_type = tok.Type;
			_text = tok.getText();
		}

		public virtual void initialize(AST t)
		{
			_type = t.Type;
			_text = t.getText();
		}

		public int Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public void setType(int type) { _type = type; }
		public string getText() { return _text; }
		public void setText(string text) { _text = text; }
		public AST getFirstChild() { return _down; }
		public void setFirstChild(AST c) { _down = c; }
		public AST getNextSibling() { return _right; }
		public void setNextSibling(AST n) { _right = n; }

		public void addChild(AST node)
		{
			if (node == null)
				return;
			if (_down == null)
			{
				_down = node;
				return;
			}
			AST t = _down;
			while (t.getNextSibling() != null)
				t = t.getNextSibling();
			t.setNextSibling(node);
		}

		public override string ToString()
		{
			return _text;
		}
	}
}
