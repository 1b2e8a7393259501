// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
namespace antlr
{
	/// <summary>The generated parser only asks LA(1)/LT(1), so k is not kept.</summary>
	public class LLkParser : Parser
	{
		public LLkParser(ParserSharedInputState state, int k) : base(state)
		{
		}

		public LLkParser(TokenBuffer tokenBuf, int k) : base(new ParserSharedInputState())
		{
			inputState.input = tokenBuf;
		}

		public LLkParser(TokenStream lexer, int k) : this(new TokenBuffer(lexer), k)
		{
		}
	}
}
