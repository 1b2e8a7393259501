// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
namespace antlr
{
	/// <summary>Thrown by a lexer for a character no token can start with (or for end of input, char 0xFFFF).</summary>
	public class NoViableAltForCharException : RecognitionException
	{
		public NoViableAltForCharException(char c, string fileName, int line, int column)
			: base(c == '\uFFFF' ? "unexpected end of input" : "unexpected char: '" + c + "'", fileName, line, column)
		{
		}
	}
}
