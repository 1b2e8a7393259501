/*
 * Common contract for every expression node. CheckTypes yields the result type without evaluating,
 * Evaluate yields the value against an environment, Children exposes subexpressions, and the four
 * positions locate the node's source text by line and character.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("D61DE77E-9F2D-4feb-BD78-9004B80BEAC5")]
  [ComVisible(true)]
  public interface IExpression
  {
    object Evaluate(IExpressionEnvironment env);

    Type CheckTypes(IExpressionEnvironment env);

    /// <summary>
    /// Resets the internal state of the evaluation, according to the phase of the evaluation process.
    /// </summary>
    void Reset();

    IExpressions Children { get; }

    int StartLine { get; }

    int StartCharacter { get; }

    int EndLine { get; }

    int EndCharacter { get; }

    object State { get; set; }
  }
}
