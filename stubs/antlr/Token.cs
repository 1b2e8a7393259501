// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
namespace antlr
{
	public class Token : IToken
	{
		public const int EOF_TYPE = 1;
		public const int NULL_TREE_LOOKAHEAD = 3;

		private int _type;
		private string _text;
		private int _line;
		private int _column;

		public Token(int type, string text, int line, int column)
		{
			_type = type;
			_text = text;
			_line = line;
			_column = column;
		}

		public int Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public string getText() { return _text; }
		public int getLine() { return _line; }
		public int getColumn() { return _column; }
	}
}
