/*
 * Represents a call to a named function inside an expression tree. The constructor stores the
 * argument expressions twice: as tree children for visitors, and as an ordered parameter list.
 * CheckTypes type-checks the arguments, looks up an overload by name and argument types in the
 * environment's function table, and caches that overload together with the environment it came
 * from. Evaluate re-runs that lookup whenever nothing is cached or a different environment is
 * passed in. GetSchemaDetails runs it only when nothing is cached. Reset and State are passed
 * straight through to the cached function.
 */
using System;
using System.Text;

namespace Sage.Common.Expressions
{
    public class FunctionAccessExpression : Expression, IFunctionExpression
    {
        private string _strFunctionName;

        /// <summary>
        /// The overload found by CheckTypes. It stays null until a lookup succeeds, and Evaluate,
        /// Reset, State and GetSchemaDetails all read it.
        /// </summary>
        private IFunction _oFunction;

        /// <summary>
        /// The environment the cached function was found in. It is compared by reference, so
        /// passing any other environment object forces a fresh lookup even if its contents are the
        /// same.
        /// </summary>
        private IExpressionEnvironment _oEnvironment;

        /// <summary>
        /// Argument expressions in call order. The field is set in the constructor and is never
        /// null afterwards, even when there are no arguments.
        /// </summary>
        private Expressions _oParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionAccessExpression"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="startLine">The start line.</param>
        /// <param name="startChar">The start char.</param>
        /// <param name="endLine">The end line.</param>
        /// <param name="endChar">The end char.</param>
        public FunctionAccessExpression( string name, IExpression[] parameters, int startLine, int startChar, int endLine, int endChar )
            : base( startLine, startChar, endLine, endChar )
        {
            _strFunctionName = name;
            _oParameters = new Expressions();
            // A null argument array produces a call with zero arguments, so `f()` and a null array
            // behave the same way.
            if( parameters != null )
            {
                foreach( IExpression expression in parameters )
                {
                    // Add them to both
                    Children.Add( expression );
                    // Children and _oParameters hold the same expression references. Children
                    // drive AcceptCore and Reset in the base class, while _oParameters keeps the
                    // order used for invocation and ToString.
                    _oParameters.Add( expression );
                }
            }
        }

        /// <summary>
        /// Evaluates this expression using the supplied <see cref="IExpressionEnvironment"/>.
        /// </summary>
        public override object Evaluate( IExpressionEnvironment env )
        {
            // The cached overload is valid only for the environment it was found in. This check
            // also guarantees that _oFunction is non-null below, because CheckTypes either sets it
            // or throws.
            if( _oFunction == null || _oEnvironment != env )
            {
                // Always check types to get the right method.
                CheckTypes( env );
            }

            object[] parameters = null;

            if( _oParameters != null )
            {
                // When the resolved function asks for raw expressions, it receives the unevaluated
                // IExpression objects and decides how to evaluate them. Otherwise every argument
                // is evaluated first, in order, through Expressions.Evaluate.
                if( _oFunction.RawExpressionParameters )
                {
                    parameters = new object[ _oParameters.Count ];

                    for( int i = 0; i < parameters.Length; i++ )
                    {
                        parameters[ i ] = _oParameters[ i ];
                    }
                }
                else
                {
                    parameters = _oParameters.Evaluate( env );
                }
            }

            try
            {
                // Any exception thrown by the function is rethrown as an ExpressionTypeException
                // that keeps only the message and points at this node. The original exception type
                // is not carried along.
                return _oFunction.Invoke( env, parameters );
            }
            catch( Exception e )
            {
                throw new ExpressionTypeException( e.Message, this );
            }
        }

        public override Type CheckTypes( IExpressionEnvironment env )
        {
            Type[] parameterTypes;

            if( _oParameters != null )
            {
                // Arguments are type-checked before the function is looked up. An error inside an
                // argument therefore surfaces before an unknown-function error.
                parameterTypes = _oParameters.CheckTypes( env );
            }
            else
            {
                parameterTypes = new Type[ 0 ];
            }

            try
            {
                if( _oFunction == null || _oEnvironment != env )
                {
                    // The indexer picks the overload that matches both the name and the argument
                    // types. The environment is recorded only after the lookup succeeds, so a
                    // failed lookup leaves the earlier cache in place.
                    _oFunction = env.Functions[ FunctionName, parameterTypes ];
                    _oEnvironment = env;
                }
            }
            catch( Exception ex )
            {
                // This separates two failures. If any function with this name exists, the
                // arguments did not fit, which is a type error. Otherwise the name is undefined.
                // For example, if only f(string) exists, calling f with an int gives "No matching
                // overload for function 'f' exists."
                if( env.Functions[ FunctionName ].Length > 0 )
                {
                    throw new ExpressionTypeException( "No matching overload for function '" + FunctionName + "' exists.", this );
                }
                throw new ExpressionUndefinedException( ex.Message, this );
            }

            Type returnType;

            try
            {
                // The function itself validates the argument types and reports its return type.
                // Any complaint it raises becomes a type error on this node.
                returnType = _oFunction.CheckTypes( parameterTypes );
            }
            catch( Exception ex )
            {
                throw new ExpressionTypeException( ex.Message, this );
            }

            // Check the required fields
            foreach( string fieldName in _oFunction.RequiredFields )
            {
                if( !env.Fields.Contains( fieldName ) )
                {
                    throw new ExpressionUndefinedException( "Field '" + fieldName + "' required by function '" + FunctionName + "' does not exist.", this );
                }
            }
            return returnType;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            if( _oFunction != null )
            {
                _oFunction.Reset();
            }
            base.Reset();
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        public override object State
        {
            get
            {
                // Before an overload is resolved the getter returns null, and the setter below
                // quietly does nothing.
                if( _oFunction == null )
                    return null;

                return _oFunction.State;
            }
            set
            {
                if( _oFunction != null )
                {
                    _oFunction.State = value;
                }
            }
        }
        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <value>The name of the function.</value>
        public string FunctionName
        {
            get
            {
                return _strFunctionName;
            }
        }

        /// <summary>
        /// Gets the schema details.
        /// </summary>
        /// <param name="env">The env.</param>
        public ISchemaDetails GetSchemaDetails( IExpressionEnvironment env )
        {
            // The lookup runs only when nothing is cached. Unlike Evaluate, this method does not
            // compare environments, so it may return details from an overload found in another
            // environment.
            if( _oFunction == null )
            {
                CheckTypes( env );
            }

            if( _oFunction != null )
            {
                return _oFunction.SchemaDetails;
            }
            return null;
        }

        protected override void AcceptCore( ExpressionVisitor visitor )
        {
            // Children are visited only when OnVisiting returns true. OnVisited is called in every
            // case.
            if( visitor.OnVisiting( this ) && ChildrenCount > 0 )
            {
                AcceptChildren( visitor, Children );
            }
            visitor.OnVisited( this );
        }

        /// <summary>
        /// Returns a functional string representation of this expression, used for providing custom transformations such as SQL from this expression.
        /// </summary>
        /// <returns>A string containing a pseudocode expression that is functionally identical to this expression,
        ///		this string can be used to created an identical expression using the ExpressionFactory.CreateExpression function.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( FunctionName );
            sb.Append( "(" );

            // The flag turns true after the first argument is written, so commas go only between
            // arguments. For example, arguments a and b render as `f(a, b)`.
            bool firstParam = false;
            foreach( IExpression child in _oParameters )
            {
                if( firstParam )
                {
                    sb.Append( ", " );
                }
                else
                {
                    firstParam = true;
                }
                sb.Append( child.ToString() );
            }

            sb.Append( ")" );

            return sb.ToString();
        }
    }
}
