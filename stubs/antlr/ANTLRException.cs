// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using System;

namespace antlr
{
	public class ANTLRException : Exception
	{
		public ANTLRException()
		{
		}

		public ANTLRException(string message) : base(message)
		{
		}
	}
}
