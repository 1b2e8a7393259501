/*
 * Represents the multiplication operator in a parsed expression tree. The PrimitiveOperator
 * overloads carry out the arithmetic for each supported pairing of operands, and a mixed int and
 * double pairing widens to double. Visiting and text rendering follow the same pattern as the
 * other expression nodes.
 */
using System;

namespace Sage.Common.Expressions
{
   public class MultiplyExpression : BinaryOperatorExpression, IMultiplyExpression
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="MultiplyExpression"/> class.
      /// </summary>
      /// <param name="lhs">The left side expression.</param>
      /// <param name="rhs">The right side expression.</param>
      /// <param name="startLine">The start line.</param>
      /// <param name="startChar">The start char.</param>
      /// <param name="endLine">The end line.</param>
      /// <param name="endChar">The end char.</param>
      public MultiplyExpression(IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar)
         : base(lhs, rhs, startLine, startChar, endLine, endChar)
      {
      }

      /// <summary>
      /// Gets the description.
      /// </summary>
      /// <value>The description.</value>
      protected override string OperatorName
      {
         // Matches the name that the CLR gives user-defined multiplication operators.
         get { return "op_Multiply"; }
      }

      /// <summary>
      /// Gets the friendly operator name.
      /// </summary>
      /// <value>The friendly operator name.</value>
      protected override string FriendlyOperatorName
      {
         get { return "'*'"; }
      }

      /// <summary>
      /// Unless the build enables overflow checking, the product wraps: 65536 * 65536 yields 0.
      /// </summary>
      public static int PrimitiveOperator(int lhs, int rhs)
      {
         return lhs * rhs;
      }

      public static double PrimitiveOperator(int lhs, double rhs)
      {
         return lhs * rhs;
      }

      public static double PrimitiveOperator(double lhs, int rhs)
      {
         return lhs * rhs;
      }

      public static double PrimitiveOperator(double lhs, double rhs)
      {
         return lhs * rhs;
      }

      /// <summary>
      /// Only whole days count: 36 hours times 2 gives 1 * 2 = 2, not 3.
      /// </summary>
      public static double PrimitiveOperator(TimeSpan lhs, double rhs)
      {
         return lhs.Days * rhs;
      }

      public static double PrimitiveOperator(DateTime lhs, double rhs)
      {
         // Days counts whole days since DateTime.MinValue, so the result grows with the date.
         return new TimeSpan(lhs.Ticks).Days * rhs;
      }

      public static double PrimitiveOperator(DateTime lhs, int rhs)
      {
         return new TimeSpan(lhs.Ticks).Days * rhs;
      }

      protected override void AcceptCore(ExpressionVisitor visitor)
      {
         if (visitor.OnVisiting(this))
         {
            if (ChildrenCount > 0)
               AcceptChildren(visitor, Children);
         }
         visitor.OnVisited(this);
      }

      public override string ToString()
      {
         // No parentheses are added, so nested operands print without grouping.
         return Lhs.ToString() + " * " + Rhs.ToString();
      }
   }
}
