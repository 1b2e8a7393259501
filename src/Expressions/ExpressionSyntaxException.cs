/*
 * An exception for text that does not parse, carrying the 1-based line and column where the
 * parser stopped (0 when unknown, -1 when the text parsed but held the wrong number of expressions).
 */
namespace Sage.Common.Expressions
{
   /// <summary>
   /// Raised when expression text cannot be parsed.
   /// </summary>
   public class ExpressionSyntaxException : ExpressionLibraryException
   {
      private int _iLine;
      private int _iColumn;

      public ExpressionSyntaxException(string message, int line, int column)
         : base(message)
      {
         _iLine = line;
         _iColumn = column;
      }

      public int Line
      {
         get { return _iLine; }
      }

      public int Column
      {
         get { return _iColumn; }
      }
   }
}
