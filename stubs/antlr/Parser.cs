// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using antlr.collections;

namespace antlr
{
	public abstract class Parser
	{
		protected ParserSharedInputState inputState;
		protected string[] tokenNames;
		protected AST returnAST;
		protected ASTFactory astFactory;

		protected Parser(ParserSharedInputState state)
		{
			inputState = state;
		}

		public virtual int LA(int i)
		{
			return inputState.input.LA(i);
		}

		public virtual IToken LT(int i)
		{
			return inputState.input.LT(i);
		}

		public virtual void match(int ttype)
		{
			if (LA(1) != ttype)
				throw new MismatchedTokenException(tokenNames, LT(1), ttype, getFilename());
			inputState.input.consume();
		}

		public virtual string getFilename()
		{
			return inputState.filename;
		}

		public virtual AST getAST()
		{
			return returnAST;
		}

		public virtual void setASTNodeClass(string typeName)
		{
			astFactory.setASTNodeType(typeName);
		}

		/// <summary>Drops buffered lookahead so the parser can run again over its (reset) lexer.</summary>
		public virtual void resetState()
		{
			inputState.reset();
		}
	}
}
