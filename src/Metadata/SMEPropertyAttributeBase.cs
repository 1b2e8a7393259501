/*
 * Defines class-level attributes that wrap a set of properties in an extra XML element when an
 * object is serialized. The base attribute opens an element named by GroupName and GroupNamespace
 * and later closes it, and subclasses decide which properties belong via IsInGroup.
 * XmlGroupDerivedAttribute also opens an inner element named after the runtime property metadata
 * after the group start, so it closes two elements and reports one more nested level when reading.
 * It can also emit IL into an ObjectXmlWriter's generated code that calls RuntimeObjectXmlWriter's
 * non-public WriteStartGroupForDetachedPayload.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using System.Reflection.Emit;
using Sage.Common.Syndication;
using Properties = Sage.Common.Syndication.Properties;
using Sage.Common.Metadata.Model;
using Sage.Utilities;
using Sage.Utilities.DynamicCode;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// Custom attribute to indicate groups of properties in xml schema
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public abstract class XmlPropertyGroupAttribute : Attribute, IXmlPropertyGroup
	{
		private string _strGroupName;
		private string _strGroupNamespace;

		public XmlPropertyGroupAttribute()
			: base()
		{

		}


		public XmlPropertyGroupAttribute(string groupName, string groupNamespace)
		{
			_strGroupName = groupName;
			_strGroupNamespace = groupNamespace;
		}

		public string GroupName
		{
			get
			{
				return _strGroupName;
			}
			set
			{
				_strGroupName = value;
			}
		}

		public string GroupNamespace
		{
			get
			{
				return _strGroupNamespace;
			}
			set
			{
				_strGroupNamespace = value;
			}
		}

		/// <summary>
		/// Decides which properties the serializer writes inside the group element.
		/// </summary>
		public abstract bool IsInGroup(PropertyInfo property);

		public virtual void WriteStartGroup(XmlWriter writer, ISMERuntimeObjectProperty metadata)
		{
			writer.WriteStartElement(this.GroupName, this.GroupNamespace);
		}

		/// <summary>
		/// Called after the group start element is written; the base adds nothing.
		/// </summary>
		public virtual void PostWriteStartGroup(XmlWriter writer, ISMERuntimeObjectProperty metaData)
		{
		}

		public virtual void PostWriteStartGroup(ObjectXmlWriter writer, PropertyInfo detachedPropertyPayload)
		{

		}

		public virtual void WriteEndGroup(XmlWriter writer)
		{
			writer.WriteEndElement();
		}

		/// <summary>
		/// internalCount is the number of elements nested inside the named group element; the base
		/// group has none.
		/// </summary>
		public virtual string GetReadGroupName(out int internalCount)
		{
			internalCount = 0;
			return this.GroupName;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class XmlGroupDerivedAttribute : XmlPropertyGroupAttribute
	{
		public XmlGroupDerivedAttribute() : base()
		{
		}

		public XmlGroupDerivedAttribute(string groupName, string groupNamespace, Type baseType)
			: base(groupName, groupNamespace)
		{
			_oBaseType = baseType;
		}

		public Type BaseType
		{
			get 
			{
				return _oBaseType;
			}
			set
			{
				_oBaseType = value;
			}
		}

		public ISMERuntimeObjectProperty Metadata
		{
			get
			{
				return _oMetadata;
			}
			set
			{
				_oMetadata = value;
			}
		}

		public override bool IsInGroup(PropertyInfo property)
		{
			// Any property not declared directly on BaseType, and a null property, belongs to the
			// group.
			return property == null || property.DeclaringType != this.BaseType;
		}

		public override void WriteStartGroup(XmlWriter writer, ISMERuntimeObjectProperty metaData)
		{			
			base.WriteStartGroup (writer, metaData);
		}

		public override void PostWriteStartGroup(XmlWriter writer, ISMERuntimeObjectProperty metaData)
		{
			// The prefix comes from the metadata's namespace map; with no map it stays null.
			string prefix = metaData.Namespaces == null ? null : metaData.Namespaces.LookupPrefix(metaData.Namespace);
			writer.WriteStartElement(prefix, metaData.Name, metaData.Namespace);
		}		

		/// <summary>
		/// The emitted IL loads the writer, the object and the metadata object, then calls the
		/// payload getter on the metadata object. The stack ends as writer, object and payload
		/// value for the instance call; Callvirt is used when the getter is virtual.
		/// </summary>
		public override void PostWriteStartGroup(ObjectXmlWriter writer, PropertyInfo detachedPropertyPayload)
		{
			IILGenerator generator = writer.ILGenerator;
			generator.Emit(OpCodes.Ldarg_0);    //writer
			generator.Emit(OpCodes.Ldarg_1);	//object
			generator.Emit(OpCodes.Ldarg_2);	//metadata object
			generator.Emit(detachedPropertyPayload.GetGetMethod().IsVirtual ? OpCodes.Callvirt : OpCodes.Call, detachedPropertyPayload.GetGetMethod());
			generator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteStartGroupForDetachedPayload);
		}

		public override void WriteEndGroup(XmlWriter writer)
		{
			// Closes the inner element from PostWriteStartGroup before the base closes the group
			// element, the reverse of opening order.
			writer.WriteEndElement();
			base.WriteEndGroup(writer);
		}

		public override string GetReadGroupName(out int internalCount)
		{
			int nBaseInternalCount;
			string strGroupName = base.GetReadGroupName(out nBaseInternalCount);
			// Example: the base reports 0, so this group reports 1 for its extra inner element.
			internalCount = nBaseInternalCount + 1;
			return strGroupName;
		}

		static XmlGroupDerivedAttribute()
		{
			// Resolved once by name as a non-public instance method; the IL emitted above relies
			// on this lookup.
			_oRuntimeObjectXmlWriter_WriteStartGroupForDetachedPayload = typeof(RuntimeObjectXmlWriter).GetMethod("WriteStartGroupForDetachedPayload", BindingFlags.NonPublic | BindingFlags.Instance);
		}

		private static MethodInfo _oRuntimeObjectXmlWriter_WriteStartGroupForDetachedPayload;
		private ISMERuntimeObjectProperty _oMetadata;
		private Type _oBaseType;

	}
}	
