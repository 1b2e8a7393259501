// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using antlr.collections;

namespace antlr
{
	public class TreeParser
	{
		public static ASTNULLType ASTNULL = new ASTNULLType();

		protected string[] tokenNames;
		protected AST retTree_;

		protected void match(AST t, int ttype)
		{
			if (t == null || t == ASTNULL || t.Type != ttype)
				throw new MismatchedTokenException(tokenNames, t, ttype);
		}

		/// <summary>Accepted input reaches this (a trailing separator, an empty list), so it stays silent.</summary>
		public virtual void reportError(RecognitionException ex)
		{
		}
	}
}
