/*
 * Integer codes for the tokens of the ANTLR-based expression grammar: end of input, punctuation,
 * logical, comparison and arithmetic operators, literals, identifiers and the character classes
 * that make up words. No two constants share a value, so each code maps back to exactly one name.
 */
namespace Sage.Common.Expressions
{
  /// <summary>
  /// These are const fields, so compilers copy the numbers into every assembly that uses them.
  /// After a value changes, those assemblies must be rebuilt or they keep the old code.
  /// </summary>
  public class ExpressionsTreeParserTokenTypes
  {
    public const int EOF = 1;

    public const int NULL_TREE_LOOKAHEAD = 3;

    public const int COMMA = 4;

    public const int SEMICOLON= 5;

    public const int QUESTION = 6;

    /// <summary>
    /// OR1 and OR2 are separate codes (7 and 8). So are the other numbered variants, such as
    /// EQ1/EQ2 and NE1 to NE3, so a switch over token types needs a case for each.
    /// </summary>
    public const int OR1 = 7;

    public const int OR2 = 8;

    public const int AND1 = 9;

    public const int AND2 = 10;

    public const int EQ1 = 11;

    public const int EQ2 = 12;

    public const int NE1 = 13;

    public const int NE2 = 14;

    public const int NE3 = 15;

    public const int LIKE = 16;

    public const int NOTLIKE = 17;

    public const int IN = 18;

    public const int NOTIN = 19;

    public const int LESS1 = 20;

    public const int LESS2 = 21;

    public const int LE1 = 22;

    public const int LE2 = 23;

    public const int LE3 = 24;

    public const int GT1 = 25;

    public const int GT2 = 26;

    public const int GE1 = 27;

    public const int GE2 = 28;

    public const int GE3 = 29;

    public const int BETWEEN = 30;

    public const int PLUS = 31;

    public const int MINUS = 32;

    public const int MUL = 33;

    public const int MUL2 = 34;

    public const int DIV = 35;

    public const int DIV2 = 36;

    public const int REM = 37;

    public const int REM2 = 38;

    public const int POW = 39;

    public const int UNARYMINUS = 40;

    public const int NOT1 = 41;

    public const int NOT2 = 42;

    public const int LPAREN = 43;

    public const int ARROW = 44;

    public const int IDENTIFIER = 45;

    public const int DOLLAR = 46;

    public const int ASSIGN = 47;

    public const int METHODACCESS = 48;

    public const int FUNCTIONACCESS = 49;

    public const int NUMBER = 50;

    public const int STRING = 51;

    public const int DATETIME = 52;

    public const int TRUE = 53;

    public const int FALSE = 54;

    public const int NULL = 55;

    public const int RPAREN = 56;

    public const int COLON = 57;

    public const int LBRACE = 58;

    public const int RBRACE = 59;

    public const int WHITESPACE = 60;

    public const int ESCAPE = 61;

    public const int LETTER = 62;

    public const int DIGIT = 63;

    public const int CHAR = 64;

    public const int ID_WORD = 65;

    public const int QUOTED_WORD = 66;
  }
}
