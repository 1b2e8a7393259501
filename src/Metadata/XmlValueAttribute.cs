/*
 * Marks a class with the name of one property, given to the constructor and readable or
 * replaceable through Property; only one such mark is allowed per class.
 */
using System;
using System.Xml.Serialization;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// Represents an XML element where if its only attributes are namespaces, will be rendered as a Text xml element.
	/// This is useful when a class has custom serialization by a custom IXmlWriter or IXmlReader.
	/// In this case you still need an IXmlSerializable class to define metadata around the XML.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class XmlValueAttribute : Attribute
	{
		public XmlValueAttribute(string property)
		{
			_strProperty = property;
		}
		/// <summary>
		/// Held exactly as passed; a null or empty name is not rejected.
		/// </summary>
		string _strProperty;
		public string Property
		{
			get { return _strProperty; }
			set { _strProperty = value; }
		}
	}
}
