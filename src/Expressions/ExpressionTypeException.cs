/*
 * An exception that carries the expression whose operand types do not fit, alongside the message
 * passed to the base library exception.
 */
namespace Sage.Common.Expressions
{
   /// <summary>
   /// Raised when the types in an expression do not fit together.
   /// </summary>
   public class ExpressionTypeException : ExpressionLibraryException
   {
      private IExpression _oExpression;

      public ExpressionTypeException(string message, IExpression expression)
         : base(message)
      {
         _oExpression = expression;
      }

      /// <summary>
      /// Gets the expression with the type error; null when a conversion failed outside a node.
      /// </summary>
      public IExpression Expression
      {
         get { return _oExpression; }
      }
   }
}
