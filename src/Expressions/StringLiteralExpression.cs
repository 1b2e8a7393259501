/*
 * Represents a quoted string literal in a parsed expression, storing the text without its
 * delimiters and walking its children under a visitor.
 */
namespace Sage.Common.Expressions
{
   public class StringLiteralExpression : LiteralExpression
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="StringLiteralExpression"/> class.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="startLine">The start line.</param>
      /// <param name="startChar">The start char.</param>
      /// <param name="endLine">The end line.</param>
      /// <param name="endChar">The end char.</param>
      public StringLiteralExpression(
         string value,
         int startLine,
         int startChar,
         int endLine,
         int endChar)
         : base(
            null,
            startLine,
            startChar,
            endLine,
            endChar)
      {
         // Drops the first and last characters, so a token 'abc' with its quotes becomes abc; a
         // value shorter than two characters throws.
         _oValue = value.Substring(1, value.Length - 2);
      }

      protected override void AcceptCore(ExpressionVisitor visitor)
      {
         // Children are visited only when OnVisiting returns true, but OnVisited always runs.
         if (visitor.OnVisiting(this))
         {
            if (ChildrenCount > 0)
               AcceptChildren(visitor, Children);
         }
         visitor.OnVisited(this);
      }
   }
}
