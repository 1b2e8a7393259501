/*
 * Base class of the writers that ObjectXmlWriter generates. The generated Serialize and
 * WriteNamespaces override the two abstract members; the protected helpers below are looked up by
 * name and called from the generated code, one per kind of property value. Instances are cached and
 * shared, so they hold no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Base class of the generated object writers, with the helpers that the generated code calls to write each kind of property value.
    /// </summary>
    public abstract class RuntimeObjectXmlWriter : IObjectXmlWriter
    {
        private const string DateFormat = "yyyy-MM-dd";

        private static Dictionary<Type, Dictionary<string, string>> _oEnumNames = new Dictionary<Type, Dictionary<string, string>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeObjectXmlWriter"/> class.
        /// </summary>
        protected RuntimeObjectXmlWriter()
        {
        }

        #region IObjectXmlWriter
        /// <summary>
        /// Serializes a class instance; the generated writer implements this overload, which the others call.
        /// </summary>
        public abstract void Serialize(XmlWriter writer, object component, string xmlns, string prefix, string name, ISerializationSettings settings, InclusionNode inclusionTree);

        /// <summary>
        /// Writes the xmlns declarations of the namespaces the type uses; the generated writer implements this.
        /// </summary>
        public abstract void WriteNamespaces(XmlWriter writer);

        /// <summary>
        /// Serializes a class instance as an element named by its metadata, with no settings or inclusion tree.
        /// </summary>
        public void Serialize(XmlWriter writer, object component)
        {
            Serialize(writer, component, null, null, null, null, null);
        }

        /// <summary>
        /// Serializes a class instance as an element named by its metadata, with the inclusion tree and no settings.
        /// </summary>
        public void Serialize(XmlWriter writer, object component, InclusionNode inclusionTree)
        {
            Serialize(writer, component, null, null, null, null, inclusionTree);
        }

        /// <summary>
        /// Serializes a class instance as the named element, with no settings or inclusion tree.
        /// </summary>
        public void Serialize(XmlWriter writer, object component, string xmlns, string prefix, string name)
        {
            Serialize(writer, component, xmlns, prefix, name, null, null);
        }

        /// <summary>
        /// Serializes a class instance as the named element, with the inclusion tree and no settings.
        /// </summary>
        public void Serialize(XmlWriter writer, object component, string xmlns, string prefix, string name, InclusionNode inclusionTree)
        {
            Serialize(writer, component, xmlns, prefix, name, null, inclusionTree);
        }

        /// <summary>
        /// Serializes a class instance as an element named by its metadata, with the settings and no inclusion tree.
        /// </summary>
        public void Serialize(XmlWriter writer, object component, ISerializationSettings settings)
        {
            Serialize(writer, component, null, null, null, settings, null);
        }

        /// <summary>
        /// Serializes a class instance as an element named by its metadata, with the settings and the inclusion tree.
        /// </summary>
        public void Serialize(XmlWriter writer, object component, ISerializationSettings settings, InclusionNode inclusionTree)
        {
            Serialize(writer, component, null, null, null, settings, inclusionTree);
        }

        /// <summary>
        /// Serializes a class instance as the named element, with the settings and no inclusion tree.
        /// </summary>
        public void Serialize(XmlWriter writer, object component, string xmlns, string prefix, string name, ISerializationSettings settings)
        {
            Serialize(writer, component, xmlns, prefix, name, settings, null);
        }
        #endregion

        #region Element, namespaces and inclusion
        /// <summary>
        /// Returns whether the writer is still at the start of the document or in its prolog.
        /// </summary>
        protected bool IsProlog(XmlWriter writer)
        {
            return writer.WriteState == WriteState.Start || writer.WriteState == WriteState.Prolog;
        }

        /// <summary>
        /// Writes the namespace declarations when the writer was in the prolog.
        /// </summary>
        protected void CheckWriteNamespaces(XmlWriter writer, bool isProlog)
        {
            if (isProlog)
            {
                WriteNamespaces(writer);
            }
        }

        /// <summary>
        /// Without a tree, the default decides. A member named by a child node is written; any other
        /// member when it is included by default and within the node's precedence.
        /// </summary>
        protected virtual bool IsIncluded(InclusionNode parent, InclusionNode child, int precedence, string name, bool includeByDefault)
        {
            if (parent == null)
            {
                return includeByDefault;
            }
            return child != null || (includeByDefault && precedence <= parent.Precedence);
        }

        /// <summary>
        /// Opens an element named by the metadata of the payload's type.
        /// </summary>
        protected void WriteStartGroupForDetachedPayload(XmlWriter writer, object payload)
        {
            ISMERuntimeObjectProperty metadata = MetadataManager.GetMetadata(payload.GetType());
            writer.WriteStartElement(writer.LookupPrefix(metadata.Namespace ?? string.Empty), metadata.Name, metadata.Namespace);
        }
        #endregion

        #region Nil
        /// <summary>
        /// Marks the element xsi:nil when the reference is null.
        /// </summary>
        protected virtual void WriteNilReference(XmlWriter writer, object value, string ns, string name)
        {
            if (value == null)
            {
                WriteNil(writer);
            }
        }

        /// <summary>
        /// Marks the element xsi:nil when the nullable value has no value.
        /// </summary>
        protected void WriteNilNullableValue<T>(XmlWriter writer, T? value) where T : struct
        {
            if (!value.HasValue)
            {
                WriteNil(writer);
            }
        }

        private static void WriteNil(XmlWriter writer)
        {
            writer.WriteAttributeString("xsi", "nil", XmlSchema.InstanceNamespace, "true");
        }
        #endregion

        #region Values
        /// <summary>
        /// Writes the bytes as base64 text; nothing for null.
        /// </summary>
        protected void WriteBlob(XmlWriter writer, byte[] value)
        {
            if (value != null)
            {
                writer.WriteBase64(value, 0, value.Length);
            }
        }

        /// <summary>
        /// Writes one item element of base64 text per byte array.
        /// </summary>
        protected void WriteBlobCollection(XmlWriter writer, IEnumerable value, string prefix, string ns, string itemName)
        {
            if (value != null)
            {
                foreach (byte[] item in value)
                {
                    writer.WriteStartElement(prefix, itemName, ns);
                    WriteBlob(writer, item);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Writes the value as invariant-culture text.
        /// </summary>
        protected void WriteValue<T>(XmlWriter writer, T value)
        {
            writer.WriteString(ToText(value));
        }

        /// <summary>
        /// Writes the value as invariant-culture text; nothing when it has no value.
        /// </summary>
        protected void WriteNullableValue<T>(XmlWriter writer, T? value) where T : struct
        {
            if (value.HasValue)
            {
                writer.WriteString(ToText(value.Value));
            }
        }

        /// <summary>
        /// Writes one item element per value as invariant-culture text.
        /// </summary>
        protected void WriteValueCollection<T>(XmlWriter writer, IEnumerable<T> value, string prefix, string ns, string itemName)
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(T item) { return ToText(item); });
        }

        /// <summary>
        /// Writes one item element per value as invariant-culture text; a missing value gives an element marked xsi:nil.
        /// </summary>
        protected void WriteNullableValueCollection<T>(XmlWriter writer, IEnumerable<T?> value, string prefix, string ns, string itemName) where T : struct
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(T? item) { return item.HasValue ? ToText(item.Value) : null; });
        }

        /// <summary>
        /// Writes the value with the format, in the culture of the settings or else the invariant culture.
        /// </summary>
        protected void WriteFormattedValue<T>(XmlWriter writer, T value, string format, ISerializationSettings settings)
        {
            writer.WriteString(Format(value, format, settings));
        }

        /// <summary>
        /// Writes the value with the format, in the culture of the settings or else the invariant culture; nothing when it has no value.
        /// </summary>
        protected void WriteFormattedNullableValue<T>(XmlWriter writer, T? value, string format, ISerializationSettings settings) where T : struct
        {
            if (value.HasValue)
            {
                writer.WriteString(Format(value.Value, format, settings));
            }
        }

        /// <summary>
        /// Writes one item element per value with the format, in the culture of the settings or else the invariant culture.
        /// </summary>
        protected void WriteFormattedValueCollection<T>(XmlWriter writer, IEnumerable<T> value, string format, ISerializationSettings settings, string prefix, string ns, string itemName)
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(T item) { return Format(item, format, settings); });
        }

        /// <summary>
        /// Writes one item element per value with the format; a missing value gives an element marked xsi:nil.
        /// </summary>
        protected void WriteFormattedNullableValueCollection<T>(XmlWriter writer, IEnumerable<T?> value, string format, ISerializationSettings settings, string prefix, string ns, string itemName) where T : struct
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(T? item) { return item.HasValue ? Format(item.Value, format, settings) : null; });
        }

        /// <summary>
        /// Writes the ToString text of the value; nothing for null.
        /// </summary>
        protected void WriteSimpleReference(XmlWriter writer, object value)
        {
            if (value != null)
            {
                writer.WriteString(value.ToString());
            }
        }

        /// <summary>
        /// Writes one item element per value with its ToString text; a null item gives an element marked xsi:nil.
        /// </summary>
        protected void WriteSimpleReferenceCollection(XmlWriter writer, IEnumerable value, string prefix, string ns, string itemName)
        {
            if (value != null)
            {
                foreach (object item in value)
                {
                    WriteItem(writer, prefix, ns, itemName, item == null ? null : item.ToString());
                }
            }
        }
        #endregion

        #region References
        /// <summary>
        /// Serializes the object as the named element through the child writer for its runtime type; nothing for null.
        /// </summary>
        protected void WriteReference<S>(XmlWriter writer, object value, string prefix, string ns, string name, ISerializationSettings settings, InclusionNode inclusionTree) where S : ObjectXmlWriter, new()
        {
            if (value != null)
            {
                IObjectXmlWriter child = settings != null ? settings.GetChildWriter<S>(value.GetType()) : ObjectXmlWriter.GetWriter<S>(value.GetType());
                child.Serialize(writer, value, ns, prefix, name, settings, inclusionTree);
            }
        }

        /// <summary>
        /// Serializes each object of the collection as an item element through the child writer for its runtime type.
        /// </summary>
        protected void WriteReferenceCollection<S>(XmlWriter writer, IEnumerable value, string prefix, string ns, string itemName, ISerializationSettings settings, InclusionNode inclusionTree) where S : ObjectXmlWriter, new()
        {
            if (value != null)
            {
                foreach (object item in value)
                {
                    WriteReference<S>(writer, item, prefix, ns, itemName, settings, inclusionTree);
                }
            }
        }

        /// <summary>
        /// Writes the payload's properties into the element already open.
        /// </summary>
        protected void WriteDetachedPayload<S>(XmlWriter writer, object payload, ISerializationSettings settings, InclusionNode inclusionTree) where S : ObjectXmlWriter, new()
        {
            if (payload != null)
            {
                SerializationSettings payloadSettings = new SerializationSettings(settings);
                payloadSettings.PropertiesOnly = true;
                payloadSettings.GetChildWriter<S>(payload.GetType()).Serialize(writer, payload, null, null, null, payloadSettings, inclusionTree);
            }
        }
        #endregion

        #region Dates
        /// <summary>
        /// Writes the date as yyyy-MM-dd.
        /// </summary>
        protected void WriteDate(XmlWriter writer, DateTime value)
        {
            writer.WriteString(FormatDate(value));
        }

        /// <summary>
        /// Writes the date as yyyy-MM-dd; nothing when it has no value.
        /// </summary>
        protected void WriteNullableDate(XmlWriter writer, DateTime? value)
        {
            if (value.HasValue)
            {
                WriteDate(writer, value.Value);
            }
        }

        /// <summary>
        /// Writes one item element per date as yyyy-MM-dd.
        /// </summary>
        protected void WriteDateCollection(XmlWriter writer, IEnumerable<DateTime> value, string prefix, string ns, string itemName)
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(DateTime item) { return FormatDate(item); });
        }

        /// <summary>
        /// Writes one item element per date as yyyy-MM-dd; a missing date gives an element marked xsi:nil.
        /// </summary>
        protected void WriteNullableDateCollection(XmlWriter writer, IEnumerable<DateTime?> value, string prefix, string ns, string itemName)
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(DateTime? item) { return item.HasValue ? FormatDate(item.Value) : null; });
        }

        /// <summary>
        /// Writes the date and time in XML format, keeping its kind.
        /// </summary>
        protected void WriteDateTime(XmlWriter writer, DateTime value)
        {
            writer.WriteString(FormatDateTime(value));
        }

        /// <summary>
        /// Writes the date and time in XML format, keeping its kind; nothing when it has no value.
        /// </summary>
        protected void WriteNullableDateTime(XmlWriter writer, DateTime? value)
        {
            if (value.HasValue)
            {
                WriteDateTime(writer, value.Value);
            }
        }

        /// <summary>
        /// Writes one item element per date and time in XML format, keeping its kind.
        /// </summary>
        protected void WriteDateTimeCollection(XmlWriter writer, IEnumerable<DateTime> value, string prefix, string ns, string itemName)
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(DateTime item) { return FormatDateTime(item); });
        }

        /// <summary>
        /// Writes one item element per date and time in XML format; a missing value gives an element marked xsi:nil.
        /// </summary>
        protected void WriteNullableDateTimeCollection(XmlWriter writer, IEnumerable<DateTime?> value, string prefix, string ns, string itemName)
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(DateTime? item) { return item.HasValue ? FormatDateTime(item.Value) : null; });
        }
        #endregion

        #region Enums and booleans
        /// <summary>
        /// Writes the [XmlEnum] name of the enum member, else its name.
        /// </summary>
        protected void WriteEnum<T>(XmlWriter writer, T value) where T : struct
        {
            writer.WriteString(GetEnumName(value));
        }

        /// <summary>
        /// Writes the [XmlEnum] name of the enum member, else its name; nothing when it has no value.
        /// </summary>
        protected void WriteNullableEnum<T>(XmlWriter writer, T? value) where T : struct
        {
            if (value.HasValue)
            {
                WriteEnum(writer, value.Value);
            }
        }

        /// <summary>
        /// Writes one item element per enum member with its [XmlEnum] name, else its name.
        /// </summary>
        protected void WriteEnumCollection<T>(XmlWriter writer, IEnumerable<T> value, string prefix, string ns, string itemName) where T : struct
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(T item) { return GetEnumName(item); });
        }

        /// <summary>
        /// Writes one item element per enum member with its [XmlEnum] name, else its name; a missing value gives an element marked xsi:nil.
        /// </summary>
        protected void WriteNullableEnumCollection<T>(XmlWriter writer, IEnumerable<T?> value, string prefix, string ns, string itemName) where T : struct
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(T? item) { return item.HasValue ? GetEnumName(item.Value) : null; });
        }

        /// <summary>
        /// Writes the boolean as true or false.
        /// </summary>
        protected void WriteBoolean(XmlWriter writer, bool value)
        {
            writer.WriteString(XmlConvert.ToString(value));
        }

        /// <summary>
        /// Writes the boolean as true or false; nothing when it has no value.
        /// </summary>
        protected void WriteNullableBoolean(XmlWriter writer, bool? value)
        {
            if (value.HasValue)
            {
                WriteBoolean(writer, value.Value);
            }
        }

        /// <summary>
        /// Writes one item element per boolean as true or false.
        /// </summary>
        protected void WriteBooleanCollection(XmlWriter writer, IEnumerable<bool> value, string prefix, string ns, string itemName)
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(bool item) { return XmlConvert.ToString(item); });
        }

        /// <summary>
        /// Writes one item element per boolean as true or false; a missing value gives an element marked xsi:nil.
        /// </summary>
        protected void WriteNullableBooleanCollection(XmlWriter writer, IEnumerable<bool?> value, string prefix, string ns, string itemName)
        {
            WriteItems(writer, value, prefix, ns, itemName, delegate(bool? item) { return item.HasValue ? XmlConvert.ToString(item.Value) : null; });
        }
        #endregion

        #region Private helpers
        private static void WriteItems<T>(XmlWriter writer, IEnumerable<T> value, string prefix, string ns, string itemName, Converter<T, string> toText)
        {
            if (value != null)
            {
                foreach (T item in value)
                {
                    WriteItem(writer, prefix, ns, itemName, toText(item));
                }
            }
        }

        /// <summary>
        /// One item element; a null text gives an element marked xsi:nil.
        /// </summary>
        private static void WriteItem(XmlWriter writer, string prefix, string ns, string itemName, string text)
        {
            writer.WriteStartElement(prefix, itemName, ns);
            if (text == null)
            {
                WriteNil(writer);
            }
            else
            {
                writer.WriteString(text);
            }
            writer.WriteEndElement();
        }

        private static string ToText(object value)
        {
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private static string Format(object value, string format, ISerializationSettings settings)
        {
            IFormattable formattable = value as IFormattable;
            CultureInfo culture = settings != null ? settings.Culture : CultureInfo.InvariantCulture;
            return formattable != null ? formattable.ToString(format, culture) : value.ToString();
        }

        private static string FormatDate(DateTime value)
        {
            return value.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        private static string FormatDateTime(DateTime value)
        {
            return XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind);
        }

        /// <summary>
        /// The [XmlEnum] name of a member if it has one, else its name (mirror of RuntimeObjectXmlReader.GetEnumValue).
        /// </summary>
        private static string GetEnumName<T>(T value) where T : struct
        {
            Dictionary<string, string> names;
            lock (_oEnumNames)
            {
                if (!_oEnumNames.TryGetValue(typeof(T), out names))
                {
                    names = new Dictionary<string, string>();
                    foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        XmlEnumAttribute att = (XmlEnumAttribute)Attribute.GetCustomAttribute(field, typeof(XmlEnumAttribute));
                        if (att != null && att.Name != null)
                        {
                            names[field.Name] = att.Name;
                        }
                    }
                    _oEnumNames[typeof(T)] = names;
                }
            }
            string name = value.ToString();
            string xmlName;
            return names.TryGetValue(name, out xmlName) ? xmlName : name;
        }
        #endregion
    }
}
