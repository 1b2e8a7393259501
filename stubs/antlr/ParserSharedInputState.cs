// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
namespace antlr
{
	public class ParserSharedInputState
	{
		public TokenBuffer input;
		public string filename;

		public void reset()
		{
			if (input != null)
				input.reset();
		}
	}
}
