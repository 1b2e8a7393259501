// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using antlr.collections;

namespace antlr
{
	public class NoViableAltException : RecognitionException
	{
		public NoViableAltException(IToken token, string fileName)
			: base(token.Type == Token.EOF_TYPE ? "unexpected end of input" : "unexpected token: " + token.getText(),
				fileName, token.getLine(), token.getColumn())
		{
		}

		public NoViableAltException(AST node)
			: base(node == TreeParser.ASTNULL ? "unexpected end of subtree" : "unexpected AST node: " + node, null, -1, -1)
		{
		}
	}
}
