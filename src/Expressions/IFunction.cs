/*
 * Describes a callable function in the expression language and how many passes its evaluation
 * needs. IFunction combines the call itself (Invoke with the environment and arguments), type
 * checking over argument types, and Reset plus State for repeated passes. It also carries
 * descriptive data: category, parameter names and descriptions, required fields and schema
 * details.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  /// <summary>
  /// Multiple pass evaluation required.
  /// </summary>
  [ComVisible(true)]
  public enum RequiresMultiplePassEvaluation
  {
    /// <summary>
    /// Only a single pass over all of the expressions is required for evaluation.
    /// </summary>
    Single = 0x000,
    /// <summary>
    /// EvalSingle (1) and EvalTwo (3) differ from Single (0) and Two (2) only in the lowest bit.
    /// The enum has no Flags attribute, so each value stands alone rather than as a combination.
    /// </summary>
    EvalSingle = 1,

    /// <summary>
    /// Two passes over all of the expressions is required for evaluation.
    /// </summary>
    Two = 0x002,
    EvalTwo = 3,

    /// <summary>
    /// A full evaluation pass is required - therefore all expressions can be ignored - they are not evaluated.
    /// </summary>
    Full = 4,
  }

  [Guid("2FCA5A31-2052-47ca-982F-6F622D5FBF8A")]
  [ComVisible(true)]
  public interface IFunction
  {
    string Name{ get; }

    object Invoke(IExpressionEnvironment env, params object[] parameters);

    Type CheckTypes(params Type[] paramTypes);

    void Reset();
    string Category { get; }
    
    string Description { get; }

    string[] ParameterNames { get; }
    
    string[] ParameterDescriptions { get; }

    object State { get; set; }

    RequiresMultiplePassEvaluation RequiresMultiplePassEvaluation { get; }

    /// <summary>
    /// An additional parameter of type IExpressionEnvironment is
    /// passed into each CLR function that is exposed within the 
    /// expression system.
    /// 
    /// Defaults to true, but the function may opt out of this 
    /// by setting it to false.
    /// </summary>
    bool ExpressionEnvironmentParameter { get; }

    /// <summary>
    /// If true the expressions given to the functions are not
    /// automatically evaluated - instead they are passed into
    /// the function as-is.
    /// 
    /// IExpression will be instances.
    /// 
    /// Defaults to false.
    /// </summary>
    bool RawExpressionParameters { get; }

    string[] RequiredFields{ get; }

    ISchemaDetails SchemaDetails{ get; }
  }
}
