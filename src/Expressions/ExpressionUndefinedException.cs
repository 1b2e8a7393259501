/*
 * An exception that carries the expression found to be undefined, alongside the message passed to
 * the base library exception.
 */
namespace Sage.Common.Expressions
{
   /// <summary>
   /// Raised when an expression is not defined.
   /// </summary>
   public class ExpressionUndefinedException : ExpressionLibraryException
   {
      /// <summary>
      /// Stored as given, possibly null, and exposed read-only through Expression.
      /// </summary>
      private IExpression _oExpression;

      /// <summary>
      /// Initializes a new instance of the <see cref="ExpressionUndefinedException"/> class.
      /// </summary>
      /// <param name="message">The message.</param>
      /// <param name="expression">The undefined expression.</param>
      public ExpressionUndefinedException(string message, IExpression expression)
         : base(message)
      {
         _oExpression = expression;
      }

      /// <summary>
      /// Gets the undefined expression.
      /// </summary>
      /// <value>The expression.</value>
      public IExpression Expression
      {
         get { return _oExpression; }
      }
   }
}
