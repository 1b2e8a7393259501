// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using antlr.collections;

namespace antlr
{
	public class MismatchedTokenException : RecognitionException
	{
		public MismatchedTokenException(string[] tokenNames, IToken token, int expecting, string fileName)
			: base("expecting " + tokenNames[expecting] + ", found " +
				(token.Type == Token.EOF_TYPE ? "end of input" : "'" + token.getText() + "'"),
				fileName, token.getLine(), token.getColumn())
		{
		}

		public MismatchedTokenException(string[] tokenNames, AST node, int expecting)
			: base("expecting " + tokenNames[expecting] + ", found " +
				(node == null || node == TreeParser.ASTNULL ? "end of subtree" : "'" + node + "'"), null, -1, -1)
		{
		}
	}
}
