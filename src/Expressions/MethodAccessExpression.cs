/*
 * Represents a call such as A.B(C): a target expression is applied to a named method with argument
 * expressions. Type checking binds the call once, in one of two ways. If the target's type
 * implements IFunctions, the target is evaluated and an IFunction overload is picked by argument
 * types. Otherwise a public instance or static method is found by reflection through
 * CustomBinder.Current. Evaluate runs that check on first use if nothing is bound yet, then
 * invokes either the cached fast method invoker or the function with the evaluated arguments.
 */
using System;
using System.Text;
using System.Reflection;


namespace Sage.Common.Expressions
{
	/// <summary>
	/// Method access expression, e.g. A.B(C)
	/// </summary>
	public class MethodAccessExpression: Expression, IMethodExpression
	{
		public MethodAccessExpression(IExpression target, string name, IExpression[] parameters,
			int startLine, int startChar,
			int endLine, int endChar) : base(startLine, startChar, endLine, endChar)
		{
			// The target is always child 0; Evaluate, CheckTypes and ToString read it by that
			// index, so it must be added before any parameter.
			Children.Add(target);
			_oParameters = new Expressions();
			// A null parameter array yields an empty argument list, so the call takes zero
			// arguments.
			if (parameters != null)
			{
				foreach(IExpression param in parameters)
				{
					Children.Add(param);
					_oParameters.Add(param);
				}
			}
			_strMethod = name;
		}

		public override object Evaluate(IExpressionEnvironment env)
		{
			// Binding happens once and is cached, so later evaluations reuse the first method or
			// function found even if the target's runtime type differs.
			if (_oMethod == null && _oFunction == null)
				CheckTypes(env);
			if (_oMethod != null)
			{
			object oTarget = Children[0].Evaluate(env);
            // If the quirk flag is not set, a null or DBNull target still goes on to the invoker.
            if (oTarget == null || oTarget == System.DBNull.Value)
			{
				if ((ExpressionLibrary.QuirksProcessing & QuirksProcessing.MemberAccessOnNullObjectsIsNull) != 0)
				    return null;
			}
			if (_oMethodInvoker == null)
				_oMethodInvoker = FastMethodInvokerFactory.GetFastMethodInvoker(_oMethod);
			return _oMethodInvoker.Invoke(oTarget, _oParameters.Evaluate(env));
			}
			else
				return _oFunction.Invoke(env, _oParameters.Evaluate(env));
		}

		public override Type CheckTypes(IExpressionEnvironment env)
		{
			Type oTargetType = Children[0].CheckTypes(env);
			if (oTargetType == null)
				throw new ExpressionTypeException("Cannot access method '" + _strMethod + "' - target is not a valid object.", this);

			Type[] param_types = _oParameters.CheckTypes(env);
			Type returnType = null;
			// For function collections the overloads live on the instance, so the target must be
			// evaluated during type checking.
			if (typeof(IFunctions).IsAssignableFrom(oTargetType))
			{
				IFunctions functions = (IFunctions)Children[0].Evaluate(env);
				_oFunction = functions[_strMethod, param_types];
				// With no overloads at all, no error is raised here, and the general "method does
				// not exist" error below fires; with overloads but no type match, the more
				// specific overload error is raised.
				if (_oFunction == null)
				{
					IFunction[] overloads = functions[_strMethod];
					if (overloads.Length > 0)
						throw new ExpressionTypeException("No matching overload for method '" + _strMethod + "' exists.", this);
				}
				else
				{
					returnType = _oFunction.CheckTypes(param_types);
					string[] required_fields = _oFunction.RequiredFields;
					// Every field that the chosen function declares as required must be present in
					// env.Fields, or type checking fails.
					foreach(string required_field in required_fields)
					{
						if (!env.Fields.Contains(required_field))
							throw new ExpressionUndefinedException("Field '" + required_field + "' required by function '" + _strMethod + "' does not exist.", this);
					}
				}
			}
			else
			{
				_oMethod = oTargetType.GetMethod(_strMethod, (BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public), CustomBinder.Current, param_types, null);
				if (_oMethod != null)
					returnType = _oMethod.ReturnType;
			}
			if (_oMethod == null && _oFunction == null)
				throw new ExpressionUndefinedException("Cannot access method '" + _strMethod + "' - method does not exist.", this);

			return returnType;
		}

		public string MethodName
		{
			get
			{
				return _strMethod;
			}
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
			StringBuilder builder = new StringBuilder();
			builder.Append(Children[0].ToString());
			builder.Append("->");
			builder.Append(MethodName);
			builder.Append("(");
			// The flag becomes true after the first argument, so the separator goes before each
			// later one, e.g. target "a" with x and y gives "a->F(x, y)".
			bool bFirst = false;
			foreach(IExpression expr in _oParameters)
			{
				if (bFirst)
					builder.Append(", ");
				else
					bFirst = true;
				builder.Append(expr.ToString());
			}
			builder.Append(")");
			return builder.ToString();
		}

		private string _strMethod;
        private MethodInfo _oMethod;
		private IFastMethodInvoker _oMethodInvoker;
		private IFunction _oFunction;
		private Expressions _oParameters;
	}

}
