/*
 * Property access such as A->B or A$B: a public property of the target's checked type, read or
 * written on the evaluated target. Brackets in the name are dropped for the lookup and kept for
 * the text form. A null target gives null when the MemberAccessOnNullObjectsIsNull quirk is set.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Sage.Common.Expressions
{
	/// <summary>Property access expression, e.g. A-&gt;B</summary>
	public class PropertyAccessExpression : Expression, IPropertyExpression, IReadOnlyAssignableExpression
	{
		#region private fields
		private static Regex _nameRegEx = new Regex(@"\[([^\]]+)\]");

		private string _strQuotedName;
		private string _strProperty;
		private PropertyInfo _oProperty;
		#endregion

		#region ctor
		public PropertyAccessExpression(IExpression target, string name, int startLine, int startChar, int endLine, int endChar)
			: base(startLine, startChar, endLine, endChar)
		{
			Children.Add(target);
			_strQuotedName = name;
			_strProperty = _nameRegEx.Replace(name, "$1");
		}
		#endregion

		#region Expression Members
		/// <summary>Gets the name of the property, without brackets.</summary>
		public string PropertyName
		{
			get { return _strProperty; }
		}

		public override object Evaluate(IExpressionEnvironment env)
		{
			if (_oProperty == null)
				CheckTypes(env);
			object oTarget = Children[0].Evaluate(env);
			if ((oTarget == null || oTarget == DBNull.Value) &&
				(ExpressionLibrary.QuirksProcessing & QuirksProcessing.MemberAccessOnNullObjectsIsNull) != 0)
				return null;
			return FastMethodInvokerFactory.GetFastMethodInvoker(_oProperty.GetGetMethod()).Invoke(oTarget, new object[0]);
		}

		public override Type CheckTypes(IExpressionEnvironment env)
		{
			Type oTargetType = Children[0].CheckTypes(env);
			if (oTargetType == null)
				throw new ExpressionTypeException("Cannot access property '" + _strProperty + "' - target is not a valid object.", this);
			_oProperty = oTargetType.GetProperty(_strProperty, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
			if (_oProperty == null)
				throw new ExpressionUndefinedException("Cannot access property '" + _strProperty + "' - property does not exist.", this);
			return _oProperty.PropertyType;
		}

		/// <summary>Sets the property on the evaluated target, converting the value to its type.</summary>
		public void SetValue(object value, IExpressionEnvironment environment)
		{
			if (_oProperty == null)
				CheckTypes(environment);
			_oProperty.SetValue(Children[0].Evaluate(environment), CustomBinder.Current.ChangeType(value, _oProperty.PropertyType, null), null);
		}

		/// <summary>Checks whether the property has no setter.</summary>
		public bool CheckReadOnly(IExpressionEnvironment env)
		{
			if (_oProperty == null)
				CheckTypes(env);
			return _oProperty.GetSetMethod() == null;
		}

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			return Children[0].ToString() + "->" + _strQuotedName;
		}
		#endregion
	}
}
