// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using System.Collections.Generic;

namespace antlr
{
	/// <summary>Lazy lookahead queue over a token stream.</summary>
	public class TokenBuffer
	{
		private TokenStream _input;
		private List<IToken> _queue = new List<IToken>();

		public TokenBuffer(TokenStream input)
		{
			_input = input;
		}

		public IToken LT(int i)
		{
			while (_queue.Count < i)
				_queue.Add(_input.nextToken());
			return _queue[i - 1];
		}

		public int LA(int i)
		{
			return LT(i).Type;
		}

		public void consume()
		{
			LT(1);
			_queue.RemoveAt(0);
		}

		public void reset()
		{
			_queue.Clear();
		}
	}
}
