// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
namespace antlr
{
	public class RecognitionException : ANTLRException
	{
		public string fileName;
		public int line;
		public int column;

		public RecognitionException() : this("parsing error", null, -1, -1)
		{
		}

		public RecognitionException(string message, string fileName, int line, int column) : base(message)
		{
			this.fileName = fileName;
			this.line = line;
			this.column = column;
		}

		public virtual int getLine() { return line; }
		public virtual int getColumn() { return column; }
	}
}
