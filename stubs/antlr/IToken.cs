// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
namespace antlr
{
	public interface IToken
	{
		int Type { get; set; }
		string getText();
		int getLine();
		int getColumn();
	}
}
