using System;

namespace Sage.Common.Syndication
{
	/// <summary>
	/// Tells the IndentedXmlTextWriter that it should indent a child class's serialization. NOTE: This will only
	/// work at one level above the child class due to how the writers and readers are generated.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class XmlNestedAttribute : Attribute
	{
		private Type _oNestedType;

		public XmlNestedAttribute(Type nestedType) {
			_oNestedType = nestedType;
		}

		public Type NestedType {
			get { return _oNestedType; }
			set { _oNestedType = value; }
		}
	}
}
