/*
 * Reads an object's XML form from an XmlReader by looking up each child element and attribute name
 * in tables that derived readers fill through the Add*Name methods, which number names in
 * registration order. ReadReference walks the container element through an XmlAttributeReader
 * wrapper. Each Read from a start tag first sends that element's registered attributes to
 * ReadAttribute and records whether it carries a true xsi:nil attribute. Matched child elements go
 * to ReadElement with their index, on the component or on a detached payload taken from one of its
 * properties; group elements are stepped into, and unknown elements are skipped. The protected
 * Read*Element and Read*List helpers depend on that nil flag being set by the Read inside
 * BeginReadElement or BeginReadList, so they expect the wrapped reader positioned on the value's
 * start tag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;
using Sage.Common.Syndication;
using Sage.Common;


namespace Sage.Common.Metadata
{
	// The XmlReader is going to be on the element that needs to be read.
	// Needs to check if it's nil or empty (must set EmptyFlag accordingly)
	// It's also possible that it's just empty ""     <somenode></somenode>
	// or            (or)                              <somenode />
	// Check the attribute member of reader for the array
	// Process: 
	// 1) Move to container
	// 2) Not null and not empty
	// 3) read until end of container, move to close of container
	//
	// In between the 2 and 3 steps you would invoke a read on each inner node
	// This then applies to strings and numerical values (and possibly to complex types)


	/// <summary>
	/// Base class that provides all the infrastructure to support the IObjectXmlReader interface.
	/// Designed to be used for runtime expansion. Support methods exist for reading carious
	/// data types as attributes and as elements (including support for nullable value types)
	/// and as lists. An additional protected method can be overriden on the derived class
	/// to read properties that make up the object element or attribute.  A call to the 
	/// ReadAttribute or ReadElement methods/
	/// </summary>
	/// <remarks>This class is best used with the factory methods ObjectXmlReader.Register and
	/// ObjectXmlReader.GetObject.</remarks>
	public abstract class RuntimeObjectXmlReader : IObjectXmlReader
	{
		// Static variables
		private static Dictionary<Type, Dictionary<string, string>> _oEnumValues = new Dictionary<Type, Dictionary<string, string>>();


		// Instance variables
		private Dictionary<XmlQualifiedName, RuntimeDetails> _oElementNameToIndex = new Dictionary<XmlQualifiedName, RuntimeDetails>();
		/// <summary>
		/// Attribute names map to their index and detached flag. Unlike elements, registering an
		/// attribute name again replaces its earlier entry.
		/// </summary>
		private Dictionary<XmlQualifiedName, RuntimeDetails> _oAttributeNameToIndex = new Dictionary<XmlQualifiedName, RuntimeDetails>();
		/// <summary>
		/// Group elements are keyed by local name only, so a group matches in any namespace.
		/// </summary>
		private Dictionary<string, GroupDetails> _oElementGroups = new Dictionary<string, GroupDetails>();
		/// <summary>
		/// Set by ReadAttributes each time the wrapper reads from a start tag; the element helpers
		/// read it right after their own Read to tell nil values from empty ones.
		/// </summary>
		private bool _bIsNil = false;


		#region Constructors...
		/// <summary>
		/// Protected because a usable reader must supply Deserialize, ReadElement and ReadAttribute
		/// and register the names they handle.
		/// </summary>
		protected RuntimeObjectXmlReader()
		{
		}
		#endregion

		#region Internal class GroupDetails...
		/// <summary>
		/// Represents an additional element that needs to 
		/// </summary>
		public class GroupDetails
		{
			/// <summary>
			/// Number of nested elements ReadStartGroup steps into after the group's own start tag.
			/// </summary>
			public int Count = 0;
			/// <summary>
			/// Expected local name of the last stepped-into element, compared case-insensitively.
			/// </summary>
			public string Type = null;
			/// <summary>
			/// Expected namespace of that element; an empty string turns the check off.
			/// </summary>
			public string Namespace = null;
			/// <summary>
			/// Name of a property on the component; ReadReference uses the first group that sets
			/// one to locate the detached payload.
			/// </summary>
			public string DetachedPayloadProperty = null;

			public GroupDetails(int count, string type, string ns, string detachedPayloadProperty)
			{
				Count = count;
				Type = type;
				Namespace = ns;
				DetachedPayloadProperty = detachedPayloadProperty;
			}
		}
		#endregion

		#region Interparsed structures ...
		/// <summary>
		/// Result of BeginReadElement; both flags can be set, as with &lt;a xsi:nil="true"/&gt;.
		/// </summary>
		[Flags]
		protected enum ElementState
		{
			None = 0,
			IsNil = 0x0001,
			IsEmpty = 0x0002
		}

		/// <summary>
		/// Result of BeginReadList; IsContainer means a wrapper element was consumed and its end
		/// tag must be read after the items.
		/// </summary>
		[Flags]
		protected enum ListState
		{
			None = 0,
			IsContainer = 0x001,
			IsNil = 0x0002,
			IsEmpty = 0x0004
		}

		/// <summary>
		/// Index is what ReadElement and ReadAttribute receive; IsDetached sends the value to the
		/// payload object instead of the component.
		/// </summary>
		private struct RuntimeDetails
		{
			public int Index;
			public bool IsDetached;
			/// <summary>
			/// Computed from the namespace at registration; ReadReference uses it to decide when to
			/// create the detached payload.
			/// </summary>
			public bool IsFrameworkElement;

			public RuntimeDetails(int index, bool isDetached, bool isFrameworkElement)
			{
				Index = index;
				IsDetached = isDetached;
				IsFrameworkElement = isFrameworkElement;
			}
		}
		#endregion

		#region Internal class XmlAttributeReader ...
		/// <summary>
		/// Forwards every member to the wrapped reader except Read, so helpers given this reader
		/// trigger attribute handling without knowing about it.
		/// </summary>
		private class XmlAttributeReader : XmlReader
		{
			private XmlReader _oXmlReader;
			/// <summary>
			/// The object the attributes and non-detached elements are written into.
			/// </summary>
			private object/*T*/ _oComponent;
			private RuntimeObjectXmlReader _oObjectReader;
			private PropertyInfo _oDetachedProperty;
			/// <summary>
			/// Cached after the first GetDetachedPayload call, so every detached value lands in the
			/// same instance.
			/// </summary>
			private object _oDetachedPayload;

			public XmlAttributeReader(XmlReader xmlReader, object/*T*/ component, PropertyInfo detachedProperty, RuntimeObjectXmlReader objectReader)
			{
				_oXmlReader = xmlReader;
				_oComponent = component;
				_oDetachedProperty = detachedProperty;
				_oObjectReader = objectReader;
			}

			public override int AttributeCount
			{
				get { return _oXmlReader.AttributeCount; }
			}

			public override string BaseURI
			{
				get { return _oXmlReader.BaseURI; }
			}

			public override void Close()
			{
				_oXmlReader.Close();
			}

			public override int Depth
			{
				get { return _oXmlReader.Depth; }
			}

			public override bool EOF
			{
				get { return _oXmlReader.EOF; }
			}

			public override string GetAttribute(int i)
			{
				return _oXmlReader.GetAttribute(i);
			}

			public override string GetAttribute(string name, string namespaceURI)
			{
				return _oXmlReader.GetAttribute(name, namespaceURI);
			}

			public override string GetAttribute(string name)
			{
				return _oXmlReader.GetAttribute(name);
			}

			public override bool HasValue
			{
				get { return _oXmlReader.HasValue; }
			}

			public override bool IsEmptyElement
			{
				get { return _oXmlReader.IsEmptyElement; }
			}

			public override string LocalName
			{
				get { return _oXmlReader.LocalName; }
			}

			public override string LookupNamespace(string prefix)
			{
				return _oXmlReader.LookupNamespace(prefix);
			}

			public override bool MoveToAttribute(string name, string ns)
			{
				return _oXmlReader.MoveToAttribute(name, ns);
			}

			public override bool MoveToAttribute(string name)
			{
				return _oXmlReader.MoveToAttribute(name);
			}

			public override bool MoveToElement()
			{
				return _oXmlReader.MoveToElement();
			}

			public override bool MoveToFirstAttribute()
			{
				return _oXmlReader.MoveToFirstAttribute();
			}

			public override bool MoveToNextAttribute()
			{
				return _oXmlReader.MoveToNextAttribute();
			}

			public override XmlNameTable NameTable
			{
				get { return _oXmlReader.NameTable; }
			}

			public override string NamespaceURI
			{
				get { return _oXmlReader.NamespaceURI; }
			}

			public override XmlNodeType NodeType
			{
				get { return _oXmlReader.NodeType; }
			}

			public override string Prefix
			{
				get { return _oXmlReader.Prefix; }
			}

			/// <summary>
			/// Attributes must be handled before advancing, because after Read the reader has left
			/// the element and its attributes cannot be reached. Reads made directly on the inner
			/// reader, such as the Skip in ReadReference, skip this step.
			/// </summary>
			public override bool Read()
			{
				// The check runs on the current node before the move, so only a start tag's
				// attributes are processed, and each such read resets IsNil.
				if (NodeType == XmlNodeType.Element)
					_oObjectReader.ReadAttributes(this, _oComponent);

				return _oXmlReader.Read();
			}

			public override bool ReadAttributeValue()
			{
				return _oXmlReader.ReadAttributeValue();
			}

			public override ReadState ReadState
			{
				get { return _oXmlReader.ReadState; }
			}

			public override void ResolveEntity()
			{
				_oXmlReader.ResolveEntity();
			}

			public override string Value
			{
				get { return _oXmlReader.Value; }
			}

			/// <summary>
			/// Returns the current value of the detached property. When that value is null and the
			/// property is writable and of a concrete class type other than object, it creates an
			/// instance with the parameterless constructor and assigns it back to the component.
			/// With no detached property it returns null.
			/// </summary>
			public object GetDetachedPayload()
			{
				if (_oDetachedPayload == null && _oDetachedProperty != null)
				{
					_oDetachedPayload = _oDetachedProperty.GetValue(_oComponent, null);

					if (_oDetachedPayload == null && _oDetachedProperty.CanWrite && _oDetachedProperty.PropertyType != typeof(object) && _oDetachedProperty.PropertyType.IsClass)
					{
						_oDetachedPayload = System.Activator.CreateInstance(_oDetachedProperty.PropertyType);
						_oDetachedProperty.SetValue(_oComponent, _oDetachedPayload, null);
					}
				}

				return _oDetachedPayload;
			}
		}
		#endregion

		#region Properties...
		/// <summary>
		/// Reflects only the element whose start tag was most recently read through the wrapper.
		/// </summary>
		protected bool IsNil
		{
			get { return _bIsNil; }
			set { _bIsNil = value; }
		}
		#endregion

		#region IObjectXmlReader Members...
		/// <summary>
		/// Entry point for derived readers; the overloads below forward to it with null for the
		/// name or settings they omit.
		/// </summary>
		public abstract object Deserialize(XmlReader reader, object component, string name, ISerializationSettings settings);

		/// <summary>
		/// Called with the wrapper positioned on the element's start tag. The loop in ReadReference
		/// does not advance afterwards, so the implementation must consume the whole element.
		/// </summary>
		protected abstract void ReadElement(XmlReader reader, object component, int index, ISerializationSettings settings);

		/// <summary>
		/// Called with the reader positioned on the attribute node; ReadAttributes always passes
		/// null for settings.
		/// </summary>
		protected abstract void ReadAttribute(XmlReader reader, object component, int index, ISerializationSettings settings);

		public virtual object Deserialize(XmlReader reader, object component)
		{
			return Deserialize(reader, component, null, null);
		}

		public virtual object Deserialize(XmlReader reader, object component, string name)
		{
			return Deserialize(reader, component, name, null);
		}

		public virtual object Deserialize(XmlReader reader, object component, ISerializationSettings settings)
		{
			return Deserialize(reader, component, null, settings);
		}

		/// <summary>
		/// Indexes follow registration order: the first name gets 0, the second 1. A repeated name
		/// is ignored and keeps its first index.
		/// </summary>
		protected void AddElementName(string ns, string name)
		{
			XmlQualifiedName oName = new XmlQualifiedName(name, ns);
			if (_oElementNameToIndex.ContainsKey(oName))
				return;

			int index = _oElementNameToIndex.Count;
			_oElementNameToIndex[oName] = new RuntimeDetails(index, false, Sage.Common.Syndication.Common.IsFrameworkNamespace(ns));
		}

		/// <summary>
		/// The new index is the table's size before insertion, and no duplicate check is made.
		/// </summary>
		protected void AddAttributeName(string ns, string name)
		{
			XmlQualifiedName oName = new XmlQualifiedName(name, ns);
			int index = _oAttributeNameToIndex.Count;
			_oAttributeNameToIndex[oName] = new RuntimeDetails(index, false, Sage.Common.Syndication.Common.IsFrameworkNamespace(ns));
		}

		/// <summary>
		/// Same numbering as AddElementName, but values are routed to the detached payload.
		/// </summary>
		protected void AddDetachedElementName(string ns, string name)
		{
			XmlQualifiedName oName = new XmlQualifiedName(name, ns);
			if (_oElementNameToIndex.ContainsKey(oName))
				return;

			int index = _oElementNameToIndex.Count;
			_oElementNameToIndex[oName] = new RuntimeDetails(index, true, Sage.Common.Syndication.Common.IsFrameworkNamespace(ns));
		}

		protected void AddDetachedAttributeName(string ns, string name)
		{
			XmlQualifiedName oName = new XmlQualifiedName(name, ns);
			int index = _oAttributeNameToIndex.Count;
			_oAttributeNameToIndex[oName] = new RuntimeDetails(index, true, Sage.Common.Syndication.Common.IsFrameworkNamespace(ns));
		}

		/// <summary>
		/// A later call with the same group name replaces the earlier details.
		/// </summary>
		protected void AddElementGroup(string name, string type, string ns, int internalCount, string detachedPayloadProperty)
		{
			_oElementGroups[name] = new GroupDetails(internalCount, type, ns, detachedPayloadProperty);
		}

		protected T/*[]*/ CopyList<T, I>(T instance, System.Collections.ICollection collection)
			where T : IList, new()
		{
			if (instance == null)
			{
				instance = new T();
			}
			else
			{
				instance.Clear();
			}

			foreach (I o in collection)
				instance.Add(o);

			return instance;
		}

		/// <summary>
		/// Only XmlNodeType.Whitespace is skipped; comments, significant whitespace and text stop
		/// the loop.
		/// </summary>
		private void SkipWhitespace(XmlReader reader)
		{
			while (reader.NodeType == XmlNodeType.Whitespace)
				reader.Read();
		}

		/// <summary>
		/// Does nothing unless the reader is on the group's start tag. Otherwise it enters the
		/// group and moves forward internalCount times, remembering the name of the last node it
		/// passes. It then leaves the reader on the first node inside that element. Example: group
		/// "payload" with count 1 on &lt;payload&gt;&lt;Contact xmlns="x"&gt;&lt;Name/&gt;…: it
		/// records Contact in namespace x and stops on &lt;Name/&gt;, which the caller's loop then
		/// handles.
		/// </summary>
		protected void ReadStartGroup(XmlReader reader, string name, string type, string ns, int internalCount, string detachedPayloadProperty)
		{
			if (reader.LocalName == name)
			{
				// Its a group, skip to the consiuted content ...
				if (!reader.Read())
					return;

				SkipWhitespace(reader);

				XmlQualifiedName oName = null;

				// Go through each required element ...
				for (int i = 0; i < internalCount; i++)
				{
					SkipWhitespace(reader);

					// The namespace is resolved from the prefix, which for an element gives the
					// same URI as NamespaceURI.
					oName = new XmlQualifiedName(reader.LocalName, reader.LookupNamespace(reader.Prefix));

					// Check this one and move to the next one in line ...
					if (!reader.Read())
						return;
				}

				// The check compares only the last stepped-into element with the expected type and
				// namespace. A mismatch throws MissingFieldException with both names.
				if (ns != string.Empty)
				{
					// Make sure the payload matches what is expected ...
					if (string.Compare(oName.Name, type, true) != 0 ||
						string.Compare(oName.Namespace, ns, true) != 0)
						throw new System.MissingFieldException(string.Format(Sage.Common.Syndication.Properties.Resources.ErrorPayloadMismatch, type, oName));
				}
			}
		}

		/// <summary>
		/// Reads the component's container element: it finds the start tag, handles attributes
		/// through the wrapper, and hands each registered child to ReadElement. It returns the
		/// component, or default(T) when the container is nil.
		/// </summary>
		protected object ReadReference<T>(XmlReader reader, T component, string name, Sage.Common.Syndication.ISerializationSettings settings)
		{
			PropertyInfo oDetachedProperty = null;

			// Only the first group naming a payload property counts; the loop stops there.
			foreach(GroupDetails oItem in _oElementGroups.Values)
			{
				if (!string.IsNullOrEmpty(oItem.DetachedPayloadProperty))
				{
				   oDetachedProperty = component.GetType().GetProperty(oItem.DetachedPayloadProperty);
				   break;
				}
			}

			XmlAttributeReader oReader = new XmlAttributeReader(reader, component, oDetachedProperty, this);

			// Move to container element (if it exists)
			if (string.IsNullOrEmpty(name))
				name = oReader.LocalName;

			// True when the reader already sits on the container start tag; otherwise the loop
			// looks for it.
			bool bScan = (oReader.LocalName == name && oReader.NodeType == XmlNodeType.Element);
			bool bFound = false;
			bool bHasListeners = false;
			// The container's depth separates its own end tag from a nested element with the same
			// name.
			int depth = oReader.Depth;

			// Check for a nil condition ...
			bool isempty;

			if (bScan)
			{
				// Captured before reading, because once the reader moves the start tag's empty
				// flag is gone.
				isempty = reader.IsEmptyElement;
				// This Read runs through the wrapper, so the container's attributes are applied
				// and IsNil is set before the checks below.
				oReader.Read();

				if (IsNil)
					return default(T);

				// For <x a="1"/> only the attributes are applied and the component is returned as
				// is.
				if (isempty)
					return component;
			}

			// Read each element ...
			while (true)
			{
				bool doread = true;

				// Text and whitespace nodes fall through to the plain read at the bottom of the
				// loop.
				if (oReader.NodeType != XmlNodeType.Whitespace && oReader.NodeType != XmlNodeType.Text)
				{
					if (oReader.NodeType == XmlNodeType.EndElement)
					{
						// Only the container's own end tag at the recorded depth ends the loop,
						// and it is read past first so the caller continues after the container.
						if (bScan && oReader.LocalName == name && oReader.Depth == depth)
						{
							oReader.Read();
							break;
						}
					}

					if (oReader.NodeType == XmlNodeType.Element)
					{
						// Not in our container yet ...
						if (!bScan)
						{
							// Element in which we can scan; ignore all other sub elements ...
							if (oReader.LocalName == name)
							{
								bScan = true;
								// The depth is taken from the container found here, not the
								// starting position. bFound is cleared so the next advance checks
								// its nil and empty state.
								depth = oReader.Depth;
								bFound = false;
							}
						}
						else
						{
							XmlQualifiedName element = new XmlQualifiedName(reader.LocalName, reader.NamespaceURI);

							// In element where we can read elements ...
							GroupDetails group;

							// First check the type ...
							if (_oElementGroups.TryGetValue(element.Name, out group))
							{
								ReadStartGroup(oReader, element.Name, group.Type, group.Namespace, group.Count, group.DetachedPayloadProperty);
								doread = false;
							}
							else
							{
								RuntimeDetails details;
								if (_oElementNameToIndex.TryGetValue(element, out details))
								{
									// The first element from outside the framework namespaces
									// creates the detached payload, even when that element is not
									// itself detached.
									if (!bHasListeners && !details.IsFrameworkElement)
									{
										bHasListeners = true;
										oReader.GetDetachedPayload();
									}

									bFound = true;
									// Detached elements are read into the payload object, the rest
									// into the component.
									ReadElement(oReader, ((details.IsDetached) ? oReader.GetDetachedPayload() : component), details.Index, settings);
									doread = false;
								}
								else
								{
									// Unregistered elements are skipped on the inner reader, so
									// their attributes never reach ReadAttribute and IsNil is not
									// changed.
									reader.Skip();
									doread = false;
								}
							}
						}
					}
				}

				if (doread)
				{
					// Kept so an empty container found inside the loop can end the read without
					// looking for an end tag.
					isempty = reader.IsEmptyElement;

					// When the container start tag was found in the loop, this Read applies its
					// attributes. End of input also ends the loop.
					if (!oReader.Read())
						break;

					if (bScan)
					{
						// Unexpected end of file; skip container ...
						if (!bFound)
						{
							// Runs once per container. For <x xsi:nil="true"/> found during
							// scanning, this Read sets IsNil and the component becomes default(T).
							// A plain <x/> just stops here.
							bFound = true;

							if (IsNil)
							{
								component = default(T);
								break;
							}

							if (isempty)
								break;
						}
					}
				}
			}

			return component;
		}

		/// <summary>
		/// Gets or creates the value of the named property. It reads the current element into that
		/// value through ReadReferenceElement&lt;ObjectXmlReader, payload type&gt; with a copy of
		/// the settings that has PropertiesOnly set. The result is assigned back only when the
		/// property was null and has a public setter.
		/// </summary>
		private void ReadDetachedProperty(XmlReader reader, object component, string detachedPayloadProperty, Sage.Common.Syndication.ISerializationSettings settings)
		{
			PropertyInfo propInfo = component.GetType().GetProperty(detachedPayloadProperty);
			object payload = propInfo.GetValue(component, null);
			object original = payload;

			if (payload == null)
				payload = System.Activator.CreateInstance(propInfo.PropertyType);

			if (payload != null)
			{
				Sage.Common.Syndication.SerializationSettings newSettings = new Sage.Common.Syndication.SerializationSettings(settings);
				newSettings.PropertiesOnly = true;

				// Create proper method that reads referece ...
				MethodInfo method = this.GetType().GetMethod("ReadReferenceElement", BindingFlags.Instance | BindingFlags.NonPublic);
				// The generic method is found by name among non-public instance methods and closed
				// over the runtime type of the payload, not the declared property type.
				MethodInfo methodGeneric = method.MakeGenericMethod(typeof(ObjectXmlReader), payload.GetType());
				object data = methodGeneric.Invoke(this, new object[] { reader, payload, newSettings });

				if (original == null)
					if (propInfo.GetSetMethod() != null)
						propInfo.SetValue(component, data, null);
			}
		}

		/// <summary>
		/// Reads the attributes on the element. Will not move the XmlReader.
		/// </summary>
		/// <param name="reader">XmlReader at the element within which the attributes may exist.</param>
		/// <param name="component"></param>
		private void ReadAttributes(XmlAttributeReader reader, object component)
		{
			// Reset first so a nil flag left by an earlier element does not carry over.
			_bIsNil = false;

			// Leaves the reader on the last attribute; the wrapper's Read then continues from
			// there into the element's content.
			if (reader.MoveToFirstAttribute())
			{
				do
				{
					RuntimeDetails details;
					if (_oAttributeNameToIndex.TryGetValue(new XmlQualifiedName(reader.LocalName, reader.NamespaceURI), out details))
					{
						// Registered attributes take priority, so a registered nil attribute would
						// not set the nil flag.
						ReadAttribute(reader, (details.IsDetached) ? reader.GetDetachedPayload() : component, details.Index, null);
					}
					else
					{
						// Local name, namespace and value are all compared case-insensitively
						// against the XML Schema instance nil attribute with value true.
						if (string.Compare(reader.LocalName, "nil", true) == 0 &&
							string.Compare(reader.NamespaceURI, "http://www.w3.org/2001/XMLSchema-instance", true) == 0 &&
							string.Compare(reader.Value, "true", true) == 0)
						{
							_bIsNil = true;
						}
					}
				} while (reader.MoveToNextAttribute());
			}
		}
		#endregion

		#region Protected methods ...
		protected T ReadEnumAttribute<T>(XmlReader reader) where T : struct
		{
			return GetEnumValue<T>(reader.Value);
		}

		/// <summary>
		/// Expects the reader on the start tag and the content to be a single text node. The two
		/// Reads move past the text and then the end tag. Example: &lt;Color&gt;red&lt;/Color&gt;
		/// leaves the reader on the next sibling. Empty or nil gives default(T).
		/// </summary>
		protected T ReadEnumElement<T>(XmlReader reader) where T : struct
		{
			T value = new T();
			RuntimeObjectXmlReader.ElementState state = BeginReadElement(reader);

			if ((state & (RuntimeObjectXmlReader.ElementState.IsEmpty | RuntimeObjectXmlReader.ElementState.IsNil)) > 0)
			{
				value = default(T);
			}
			else
			{
				value = GetEnumValue<T>(reader.Value);
				reader.Read();
				reader.Read();
			}

			return value;
		}

		/// <summary>
		/// Nil gives null, but an empty element gives default(T) wrapped as a value, not null.
		/// </summary>
		protected T? ReadNullableEnumElement<T>(XmlReader reader) where T : struct
		{
			RuntimeObjectXmlReader.ElementState state = BeginReadElement(reader);
			T? value;

			if ((state & (RuntimeObjectXmlReader.ElementState.IsNil)) > 0)
			{
				value = null;
			}
			else
			{
				if ((state & (RuntimeObjectXmlReader.ElementState.IsEmpty)) > 0)
				{
					value = new T?(default(T));
				}
				else
				{
					value = new T?(GetEnumValue<T>(reader.Value));
					reader.Read();
					reader.Read();
				}
			}

			return value;
		}

		/// <summary>
		/// With no container name, only whitespace is skipped and items are read from the current
		/// position. Otherwise it reads past the wrapper start tag, which sets IsNil, and for a nil
		/// wrapper with content also past its end tag. The reader is left on the first item.
		/// </summary>
		protected ListState BeginReadList(XmlReader reader, string containerName, string itemName)
		{
			SkipWhitespace(reader);

			if (!string.IsNullOrEmpty(containerName))
			{
				ListState state = ListState.IsContainer;

				if (reader.IsEmptyElement)
					state |= ListState.IsEmpty;

				reader.Read();

				if (IsNil)
					state |= ListState.IsNil;

				if ((state & ListState.IsNil) > 0 && (state & ListState.IsEmpty) == 0)
				{
					SkipWhitespace(reader);
					reader.Read();  // Read now into items ...
				}

				SkipWhitespace(reader);
				return state;
			}
			else
				return ListState.None;
		}

		/// <summary>
		/// Example: &lt;a/&gt; gives IsEmpty after one Read; &lt;a xsi:nil="true"&gt;&lt;/a&gt;
		/// gives IsNil after two Reads; &lt;a&gt;&lt;/a&gt; lands on the end tag, adds IsEmpty and
		/// reads past it; &lt;a&gt;x&lt;/a&gt; gives None with the reader on the text "x".
		/// </summary>
		protected ElementState BeginReadElement(XmlReader reader)
		{
			ElementState state = ElementState.None;

			if (reader.IsEmptyElement)
				state |= ElementState.IsEmpty;

			reader.Read();

			if (IsNil)
				state |= ElementState.IsNil;

			if ((state & ElementState.IsNil) > 0 && (state & ElementState.IsEmpty) == 0)
				reader.Read();  // Read now into items ...
			else if ((state & ElementState.IsEmpty) == 0 && reader.NodeType == XmlNodeType.EndElement)
			{
				state |= ElementState.IsEmpty;
				reader.Read();  // A start and an end tag with nothing between; read past the end tag ...
			}

			return state;
		}

		/// <summary>
		/// The depth is taken before the wrapper is entered. Items are read while the current name
		/// matches itemName. Example:
		/// &lt;Colors&gt;&lt;Color&gt;r&lt;/Color&gt;&lt;Color&gt;b&lt;/Color&gt;&lt;/Colors&gt;
		/// reads two items and stops on &lt;/Colors&gt;, which is then read past. Nil returns null
		/// and an empty wrapper returns an empty array.
		/// </summary>
		protected virtual T[] ReadEnumList<T>(XmlReader reader, string containerName, string itemName) where T : struct
		{
			var items = new List<T>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				// A do-while loop reads the first item without checking its name.
				do
				{
					items.Add(ReadEnumElement<T>(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		/// <summary>
		/// Same walk as ReadEnumList; an empty item becomes default(T), not null.
		/// </summary>
		protected virtual T?[/**/] ReadNullableEnumList<T>(XmlReader reader, string containerName, string itemName) where T : struct
		{
			var items = new List<T?>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadNullableEnumElement<T>(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		/// <summary>
		/// A null component is created with new T(), except for abstract T, where it stays null.
		/// The element is then handed to the child reader for the component's runtime type, or for
		/// T when it is null.
		/// </summary>
		protected T ReadReferenceElement<S, T>(XmlReader reader, T component, Sage.Common.Syndication.ISerializationSettings settings)
			where S : ObjectXmlReader, new()
			where T : new()
		{
			if (component == null)
			{
				if (typeof(T).IsAbstract)
					component = default(T);

				else
					component = new T();
			}

			Type objType = (component == null) ? typeof(T) : component.GetType();

			IObjectXmlReader childReader = (settings != null)
				? settings.GetChildReader<S>(objType)
				: ObjectXmlReader.GetReader<S>(objType);

			return (T)childReader.Deserialize(reader, component, reader.LocalName, settings);
		}

		/// <summary>
		/// Same list walk as the other Read*List helpers; each item starts from default(T), so
		/// ReadReferenceElement creates a new object for it.
		/// </summary>
		protected T[/**/] ReadReferenceList<S, T>(XmlReader reader, string containerName, string itemName, Sage.Common.Syndication.ISerializationSettings settings)
			where S : ObjectXmlReader, new()
			where T : new()
		{
			var items = new List<T>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadReferenceElement<S, T>(reader, default(T), settings));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		/// <summary>
		/// The attribute text is decoded as Base64; malformed text throws FormatException.
		/// </summary>
		protected byte[] ReadBlobAttribute(XmlReader reader)
		{
			return Convert.FromBase64String(reader.Value);
		}

		/// <summary>
		/// Nil gives null, an empty element gives a zero-length array, and anything else is decoded
		/// from the single text node.
		/// </summary>
		protected byte[] ReadBlobElement(XmlReader reader)
		{
			byte[] value;
			ElementState state = BeginReadElement(reader);

			if ((state & (ElementState.IsNil)) > 0)
			{
				value = null;
			}
			else
			{
				if ((state & (ElementState.IsEmpty)) > 0)
				{
					value = new byte[] { };
				}
				else
				{
					value = Convert.FromBase64String(reader.Value);
					reader.Read();
					reader.Read();
				}
			}

			return value;
		}

		/// <summary>
		/// List walk as in ReadEnumList, with each item decoded by ReadBlobElement.
		/// </summary>
		protected virtual byte[][] ReadBlobList(XmlReader reader, string containerName, string itemName)
		{
			var items = new List<byte[]>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadBlobElement(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		/// <summary>
		/// The text is parsed as a W3C date-time and only its DateTime part is kept.
		/// </summary>
		protected DateTime ReadDateAttribute(XmlReader reader)
		{
			return W3CDateTime.Parse(reader.Value).DateTime;
		}

		/// <summary>
		/// Empty and nil elements both give DateTime.MinValue.
		/// </summary>
		protected DateTime ReadDateElement(XmlReader reader)
		{
			DateTime value;
			ElementState state = BeginReadElement(reader);

			if ((state & (ElementState.IsEmpty | ElementState.IsNil)) > 0)
			{
				value = DateTime.MinValue;
			}
			else
			{
				value = W3CDateTime.Parse(reader.Value).DateTime;
				reader.Read();
				reader.Read();
			}

			return value;
		}

		/// <summary>
		/// Unlike ReadNullableValueElement, an empty element gives null here, the same as nil.
		/// </summary>
		protected DateTime? ReadNullableDateElement(XmlReader reader)
		{
			ElementState state = BeginReadElement(reader);
			DateTime? value;

			if ((state & (ElementState.IsNil)) > 0)
			{
				value = null;
			}
			else
			{
				if ((state & (ElementState.IsEmpty)) > 0)
				{
					value = null;
				}
				else
				{
					value = W3CDateTime.Parse(reader.Value).DateTime;
					reader.Read();
					reader.Read();
				}
			}

			return value;
		}

		/// <summary>
		/// List walk with ReadDateElement, so empty items become DateTime.MinValue.
		/// </summary>
		protected virtual DateTime[] ReadDateList(XmlReader reader, string containerName, string itemName)
		{
			var items = new List<DateTime>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadDateElement(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		/// <summary>
		/// List walk with ReadNullableDateElement; empty and nil items both become null.
		/// </summary>
		protected virtual DateTime?[] ReadNullableDateList(XmlReader reader, string containerName, string itemName)
		{
			var items = new List<DateTime?>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadNullableDateElement(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		/// <summary>
		/// The text is converted with ConvertEx.ChangeType and cast to T.
		/// </summary>
		protected T ReadValueAttribute<T>(XmlReader reader) where T : struct
		{
			return (T)ConvertEx.ChangeType(reader.Value, typeof(T));
		}

		/// <summary>
		/// Empty and nil both give new T(), for example 0 for int.
		/// </summary>
		protected T ReadValueElement<T>(XmlReader reader) where T : new()
		{
			T value;
			ElementState state = BeginReadElement(reader);

			if ((state & (ElementState.IsEmpty | ElementState.IsNil)) > 0)
			{
				value = new T();
			}
			else
			{
				value = (T)ConvertEx.ChangeType(reader.Value, typeof(T));
				reader.Read();
				reader.Read();
			}

			return value;
		}

		/// <summary>
		/// Nil gives null; an empty element gives default(T) as a value, for example 0.
		/// </summary>
		protected T? ReadNullableValueElement<T>(XmlReader reader) where T : struct
		{
			ElementState state = BeginReadElement(reader);
			T? value;

			if ((state & (ElementState.IsNil)) > 0)
			{
				value = null;
			}
			else
			{
				if ((state & (ElementState.IsEmpty)) > 0)
					value = new T?(default(T));

				else
				{
					value = new T?((T)ConvertEx.ChangeType(reader.Value, typeof(T)));
					reader.Read();
					reader.Read();
				}
			}

			return value;
		}

		/// <summary>
		/// List walk with ReadValueElement, so empty or nil items become new T().
		/// </summary>
		protected virtual T[] ReadValueList<T>(XmlReader reader, string containerName, string itemName)
			where T : struct
		{
			var items = new List<T>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadValueElement<T>(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		/// <summary>
		/// List walk with ReadNullableValueElement, keeping nil items as null.
		/// </summary>
		protected virtual T?[] ReadNullableValueList<T>(XmlReader reader, string containerName, string itemName) where T : struct
		{
			var items = new List<T?>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadNullableValueElement<T>(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		protected T ReadSimpleReferenceAttribute<T>(XmlReader reader)
		{
			return (T)ConvertEx.ChangeType(reader.Value, typeof(T));
		}

		/// <summary>
		/// Nil gives default(T), which is null for classes; an empty element gives a new instance.
		/// </summary>
		protected T ReadSimpleReferenceElement<T>(XmlReader reader) where T : new()
		{
			T value;
			ElementState state = BeginReadElement(reader);

			if ((state & (ElementState.IsNil)) > 0)
			{
				value = default(T);
			}
			else
			{
				if ((state & (ElementState.IsEmpty)) > 0)
				{
					value = new T();
				}
				else
				{
					value = (T)ConvertEx.ChangeType(reader.Value, typeof(T));
					reader.Read();
					reader.Read();
				}
			}

			return value;
		}

		/// <summary>
		/// List walk with ReadSimpleReferenceElement.
		/// </summary>
		protected virtual T[] ReadSimpleReferenceList<T>(XmlReader reader, string containerName, string itemName) where T : new()
		{
			var items = new List<T>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadSimpleReferenceElement<T>(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		protected string ReadStringAttribute(XmlReader reader)
		{
			return reader.Value;
		}

		/// <summary>
		/// Nil gives null and an empty element gives string.Empty, so the two stay distinguishable.
		/// </summary>
		protected string ReadStringElement(XmlReader reader)
		{
			string value;
			ElementState state = BeginReadElement(reader);

			if ((state & (ElementState.IsNil)) > 0)
			{
				value = null;
			}
			else
			{
				if ((state & (ElementState.IsEmpty)) > 0)
				{
					value = string.Empty;
				}
				else
				{
					value = reader.Value;
					reader.Read();
					reader.Read();
				}
			}

			return value;
		}

		/// <summary>
		/// List walk with ReadStringElement, so nil items are null and empty items are empty
		/// strings.
		/// </summary>
		protected virtual string[] ReadStringList(XmlReader reader, string containerName, string itemName)
		{
			var items = new List<string>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadStringElement(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}

		/// <summary>
		/// An empty value gives an empty relative Uri; other values are accepted whether relative
		/// or absolute.
		/// </summary>
		protected Uri ReadUriAttribute(XmlReader reader)
		{
			if (string.IsNullOrEmpty(reader.Value))
				return new Uri(string.Empty, UriKind.Relative);

			return new Uri(reader.Value, UriKind.RelativeOrAbsolute);
		}

		/// <summary>
		/// Nil gives null and an empty element gives an empty relative Uri.
		/// </summary>
		protected Uri ReadUriElement(XmlReader reader)
		{
			Uri value;
			ElementState state = BeginReadElement(reader);

			if ((state & (ElementState.IsNil)) > 0)
			{
				value = null;
			}
			else
			{
				if ((state & (ElementState.IsEmpty)) > 0)
				{
					value = new Uri(string.Empty, UriKind.Relative);
				}
				else
				{
					value = new Uri(reader.Value, UriKind.RelativeOrAbsolute);
					reader.Read();
					reader.Read();
				}
			}

			return value;
		}

		/// <summary>
		/// List walk with ReadUriElement.
		/// </summary>
		protected virtual Uri[] ReadUriList(XmlReader reader, string containerName, string itemName)
		{
			var items = new List<Uri>();
			int depth = reader.Depth;
			ListState state = BeginReadList(reader, containerName, itemName);

			if (((state & (ListState.IsNil | ListState.IsEmpty)) == 0))
			{
				do
				{
					items.Add(ReadUriElement(reader));
					SkipWhitespace(reader);
				} while (reader.LocalName == itemName && reader.Depth >= depth);

				if ((state & ListState.IsContainer) > 0)
					reader.Read();  // Move within complex type and read ending element ...
			}

			if ((state & ListState.IsNil) == 0)
				return items.ToArray();
			else
				return null;
		}
		#endregion

		#region Static methods...
		/// <summary>
		/// Maps XmlEnum names to enum values through a cache built once per type. Example: a member
		/// Red = 1 marked [XmlEnum("r")] stores "r" → "1", so "R" becomes "1" and parses to Red.
		/// Text without a mapping goes to Enum.Parse unchanged.
		/// </summary>
		protected static T GetEnumValue<T>(string value) where T : struct
		{
			// Prevent the same enum from being read concurrently ...
			lock (_oEnumValues)
			{
				Type type = typeof(T);
				Dictionary<string, string> values;

				// First; check for moniker ...
				if (!_oEnumValues.TryGetValue(type, out values))
				{
					// Case-insensitive keys let "R" and "r" find the same entry.
					values = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
					_oEnumValues[type] = values;

					FieldInfo[] fields = type.GetFields();

					foreach (FieldInfo field in fields)
					{
						// Only fields marked with XmlEnum get entries, and only the first such
						// attribute's name is used.
						XmlEnumAttribute[] attributes = (XmlEnumAttribute[])field.GetCustomAttributes(typeof(XmlEnumAttribute), true);

						if (attributes.Length > 0)
						{
							// The value will be an integral number ...
							values[attributes[0].Name] = field.GetRawConstantValue().ToString();
						}
					}
				}

				string normalized_value;

				// Names without a mapping pass through as member names or numbers.
				if (!values.TryGetValue(value, out normalized_value))
				{
					normalized_value = value;
				}

				// Parsing ignores case. A value that is neither a member name nor a number makes
				// Enum.Parse throw ArgumentException.
				T result = (T)Enum.Parse(typeof(T), normalized_value, true);

				return result;
			}
		}
		#endregion
	}
}
