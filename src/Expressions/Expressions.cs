/*
 * A list of expressions with batch operations. CheckTypes, Evaluate and Reset each walk the items
 * in index order and apply the call to every element. The instance methods delegate to static
 * forms that take any IExpressions, so other collections implementing that interface can share the
 * logic. Result arrays run parallel to the list, with element i coming from expression i.
 */
using System;
using System.Collections.Generic;


namespace Sage.Common.Expressions
{
    /// <summary>
    /// Defines a collection of <see cref="IExpression">IExpressions</see>
    /// </summary>
    public class Expressions : List<IExpression>, IExpressions
    {
        #region Standard Methods

        /// <summary>
        /// Returns an array of the type of each of the expressions in this collection.
        /// </summary>
        public System.Type[] CheckTypes( IExpressionEnvironment env )
        {
            return Expressions.CheckTypes( this, env );
        }

        /// <summary>
        /// Returns an array of the type of each of the expressions in this collection.
        /// </summary>
        public static System.Type[] CheckTypes( IExpressions expressions, IExpressionEnvironment env )
        {
            // The array is sized to the collection, so an empty collection yields an empty array.
            // An exception from any element stops the walk and propagates to the caller.
            System.Type[] result = new System.Type[ expressions.Count ];

            for( int i = 0; i < result.Length; i++ )
            {
                // Result i is the type the expression at index i reports. FunctionAccessExpression
                // uses these to pick an overload.
                result[ i ] = expressions[ i ].CheckTypes( env );
            }

            return result;
        }

        /// <summary>
        /// Returns an array of the output of each of the expressions in this collection
        /// when evaluated.
        /// </summary>
        public object[] Evaluate( IExpressionEnvironment env )
        {
            return Expressions.Evaluate( this, env );
        }

        /// <summary>
        /// Returns an array of the output of each of the expressions in this collection
        /// when evaluated.
        /// </summary>
        public static object[] Evaluate( IExpressions expressions, IExpressionEnvironment env )
        {
            // Evaluation order follows the index, which matters when expressions change the
            // environment. An empty collection returns an empty array, never null.
            object[] result = new object[ expressions.Count ];

            for( int i = 0; i < result.Length; i++ )
            {
                result[ i ] = expressions[ i ].Evaluate( env );
            }

            return result;
        }

        /// <summary>
        /// Iterates every Expression calling Reset
        /// </summary>
        public void Reset( )
        {
            Expressions.Reset( this );
        }

        /// <summary>
        /// Iterates expressions calling Reset
        /// </summary>
        public static void Reset( IExpressions expressions )
        {
            // Every element is reset, in list order.
            foreach( IExpression expression in expressions )
            {
                expression.Reset( );
            }
        }
        #endregion
    }
}
