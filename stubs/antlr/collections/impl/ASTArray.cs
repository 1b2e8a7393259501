// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
namespace antlr.collections.impl
{
	public class ASTArray
	{
	}
}
