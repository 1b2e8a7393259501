// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
namespace antlr.collections
{
	public interface AST
	{
		int Type { get; set; }
		void setType(int type);
		string getText();
		void setText(string text);
		AST getFirstChild();
		void setFirstChild(AST c);
		AST getNextSibling();
		void setNextSibling(AST n);
		void addChild(AST node);
		void initialize(antlr.IToken tok);
	}
}
