/*
 * Lexer for the expression language, feeding ExpressionsParser. Token codes are the parser's.
 * Identifiers are words (letters, digits, underscore) or [bracketed words], joined by dots; an
 * identifier whose whole text is a keyword, compared case-insensitively, takes the keyword's code
 * and keeps its text as written. String tokens keep their quotes with the escapes resolved, date
 * tokens keep their @ delimiters. Lines and columns are 1-based, tabs advance to the next stop of 8.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using antlr;

namespace Sage.Common.Expressions
{
	public class ExpressionsLexer : TokenStream
	{
		private static readonly Dictionary<string, int> _oKeywords = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) {
			{ "or", ExpressionsParser.OR2 }, { "and", ExpressionsParser.AND2 }, { "eq", ExpressionsParser.EQ2 },
			{ "ne", ExpressionsParser.NE3 }, { "like", ExpressionsParser.LIKE }, { "in", ExpressionsParser.IN },
			{ "lt", ExpressionsParser.LESS2 }, { "lteq", ExpressionsParser.LE2 }, { "le", ExpressionsParser.LE3 },
			{ "gt", ExpressionsParser.GT2 }, { "gteq", ExpressionsParser.GE2 }, { "ge", ExpressionsParser.GE3 },
			{ "between", ExpressionsParser.BETWEEN }, { "mul", ExpressionsParser.MUL2 }, { "div", ExpressionsParser.DIV2 },
			{ "mod", ExpressionsParser.REM2 }, { "not", ExpressionsParser.NOT2 }, { "true", ExpressionsParser.TRUE },
			{ "false", ExpressionsParser.FALSE }, { "null", ExpressionsParser.NULL } };

		/// <summary>Operators, longest first so that ":=" wins over ":" and so on.</summary>
		private static readonly string[] _oOperators = { ":=", "||", "&&", "!=", "<>", "<=", ">=", "->",
			",", ";", "?", ":", "=", "!", "<", ">", "+", "-", "*", "/", "%", "^", "(", ")", "$", "{", "}" };
		private static readonly int[] _oOperatorTypes = { ExpressionsParser.ASSIGN, ExpressionsParser.OR1,
			ExpressionsParser.AND1, ExpressionsParser.NE1, ExpressionsParser.NE2, ExpressionsParser.LE1, ExpressionsParser.GE1,
			ExpressionsParser.ARROW, ExpressionsParser.COMMA, ExpressionsParser.SEMICOLON, ExpressionsParser.QUESTION,
			ExpressionsParser.COLON, ExpressionsParser.EQ1, ExpressionsParser.NOT1, ExpressionsParser.LESS1,
			ExpressionsParser.GT1, ExpressionsParser.PLUS, ExpressionsParser.MINUS, ExpressionsParser.MUL,
			ExpressionsParser.DIV, ExpressionsParser.REM, ExpressionsParser.POW, ExpressionsParser.LPAREN,
			ExpressionsParser.RPAREN, ExpressionsParser.DOLLAR, ExpressionsParser.LBRACE, ExpressionsParser.RBRACE };

		private const char EOF_CHAR = '\uFFFF';

		private string _strText;
		private int _iPos;
		private int _iLine;
		private int _iColumn;

		public ExpressionsLexer(TextReader input)
		{
			resetState(input);
		}

		/// <summary>Starts over on new input, at line 1, column 1.</summary>
		public void resetState(TextReader input)
		{
			_strText = input.ReadToEnd();
			_iPos = 0;
			_iLine = 1;
			_iColumn = 1;
		}

		public IToken nextToken()
		{
			while (Char.IsWhiteSpace(LA(0)))
				Consume();

			int line = _iLine;
			int column = _iColumn;
			char c = LA(0);
			if (c == EOF_CHAR)
				return new Token(Token.EOF_TYPE, null, line, column);

			if (Char.IsDigit(c))
			{
				int start = _iPos;
				while (Char.IsDigit(LA(0)))
					Consume();
				if (LA(0) == '.' && Char.IsDigit(LA(1)))
				{
					Consume();
					while (Char.IsDigit(LA(0)))
						Consume();
				}
				return new Token(ExpressionsParser.NUMBER, _strText.Substring(start, _iPos - start), line, column);
			}

			if (c == '\'')
			{
				StringBuilder builder = new StringBuilder("'");
				Consume();
				while (LA(0) != '\'')
				{
					char ch = Match(LA(0));
					if (ch == '\\')
					{
						ch = Match(LA(0));
						ch = ch == 'n' ? '\n' : ch == 't' ? '\t' : ch == 'r' ? '\r' : ch;
					}
					builder.Append(ch);
				}
				Consume();
				return new Token(ExpressionsParser.STRING, builder.Append('\'').ToString(), line, column);
			}

			if (c == '@')
			{
				int start = _iPos;
				Consume();
				while (LA(0) != '@')
					Match(LA(0));
				Consume();
				return new Token(ExpressionsParser.DATETIME, _strText.Substring(start, _iPos - start), line, column);
			}

			if (IsWordStart(c))
			{
				int start = _iPos;
				Word();
				while (LA(0) == '.' && IsWordStart(LA(1)))
				{
					Consume();
					Word();
				}
				string text = _strText.Substring(start, _iPos - start);
				int type;
				if (!_oKeywords.TryGetValue(text, out type))
					type = ExpressionsParser.IDENTIFIER;
				return new Token(type, text, line, column);
			}

			for (int i = 0; i < _oOperators.Length; i++)
			{
				if (String.CompareOrdinal(_strText, _iPos, _oOperators[i], 0, _oOperators[i].Length) == 0)
				{
					for (int j = 0; j < _oOperators[i].Length; j++)
						Consume();
					return new Token(_oOperatorTypes[i], _oOperators[i], line, column);
				}
			}
			throw new NoViableAltForCharException(c, null, line, column);
		}

		private static bool IsWordStart(char c)
		{
			return Char.IsLetter(c) || c == '_' || c == '[';
		}

		/// <summary>An ID_WORD (letters, digits, underscores) or a QUOTED_WORD ([anything but ']']).</summary>
		private void Word()
		{
			if (LA(0) == '[')
			{
				Consume();
				while (LA(0) != ']')
					Match(LA(0));
				Consume();
			}
			else
			{
				while (Char.IsLetterOrDigit(LA(0)) || LA(0) == '_')
					Consume();
			}
		}

		private char LA(int i)
		{
			return _iPos + i < _strText.Length ? _strText[_iPos + i] : EOF_CHAR;
		}

		/// <summary>Consumes the current character, failing at end of input (c is the current char).</summary>
		private char Match(char c)
		{
			if (c == EOF_CHAR)
				throw new NoViableAltForCharException(LA(0), null, _iLine, _iColumn);
			Consume();
			return c;
		}

		private void Consume()
		{
			char c = _strText[_iPos++];
			if (c == '\n' || (c == '\r' && LA(0) != '\n'))
			{
				_iLine++;
				_iColumn = 1;
			}
			else if (c == '\t')
				_iColumn = ((_iColumn - 1) / 8 + 1) * 8 + 1;
			else
				_iColumn++;
		}
	}
}
