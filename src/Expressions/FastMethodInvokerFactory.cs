/*
 * Hands out invokers for operator and method calls. An invoker converts each argument
 * to its parameter's type through CustomBinder (static methods ignore the target) and lets
 * an exception thrown by the method itself through unwrapped (e.g. DivideByZeroException).
 */
using System.Reflection;

namespace Sage.Common.Expressions
{
	public static class FastMethodInvokerFactory
	{
		public static IFastMethodInvoker GetFastMethodInvoker(MethodInfo method)
		{
			return new MethodInvoker(method);
		}

		private class MethodInvoker : IFastMethodInvoker
		{
			private MethodInfo _oMethod;
			private ParameterInfo[] _oParameters;

			public MethodInvoker(MethodInfo method)
			{
				_oMethod = method;
				_oParameters = method.GetParameters();
			}

			public object Invoke(object target, object[] parameters)
			{
				object[] args = new object[parameters.Length];
				for (int i = 0; i < args.Length; i++)
					args[i] = CustomBinder.Current.ChangeType(parameters[i], _oParameters[i].ParameterType, null);
				return _oMethod.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}
	}
}
