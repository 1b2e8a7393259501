// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using antlr.collections;

namespace antlr
{
	/// <summary>The tree parsers' stand-in for a missing node: type NULL_TREE_LOOKAHEAD, no links.</summary>
	public class ASTNULLType : AST
	{
		public int Type
		{
			get { return Token.NULL_TREE_LOOKAHEAD; }
			set { }
		}

		public void setType(int type) { }
		public string getText() { return "<ASTNULL>"; }
		public void setText(string text) { }
		public AST getFirstChild() { return null; }
		public void setFirstChild(AST c) { }
		public AST getNextSibling() { return null; }
		public void setNextSibling(AST n) { }
		public void addChild(AST node) { }
		public void initialize(IToken tok) { }

		public override string ToString()
		{
			return getText();
		}
	}
}
