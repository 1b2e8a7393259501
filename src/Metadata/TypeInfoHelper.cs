/*
 * Type tests shared by the metadata loader and the generated XML writers and readers. The
 * PropertyHolder forms decide from the declared CLR type (a decimal may carry string metadata);
 * only the date tests and the number of decimal places look at the metadata.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Type tests and type mappings shared by the metadata loader and the generated XML writers and readers.
    /// </summary>
    public static class TypeInfoHelper
    {
        private static readonly Dictionary<Type, Type> _oMetadataTypes = new Dictionary<Type, Type>
        {
            { typeof(string), typeof(SMEStringPropertyAttribute) },
            { typeof(char), typeof(SMEStringPropertyAttribute) },
            { typeof(Uri), typeof(SMEStringPropertyAttribute) },
            { typeof(TimeSpan), typeof(SMEStringPropertyAttribute) },
            { typeof(decimal), typeof(SMEDecimalPropertyAttribute) },
            { typeof(bool), typeof(SMEBoolPropertyAttribute) },
            { typeof(Guid), typeof(SMEGuidPropertyAttribute) },
            { typeof(byte), typeof(SMEBytePropertyAttribute) },
            { typeof(byte[]), typeof(SMEBase64BinaryPropertyAttribute) },
            { typeof(Enum), typeof(SMEEnumPropertyAttribute) },
            { typeof(short), typeof(SMEShortPropertyAttribute) },
            { typeof(int), typeof(SMEIntegerPropertyAttribute) },
            { typeof(long), typeof(SMELongPropertyAttribute) },
            { typeof(ushort), typeof(SMEStringPropertyAttribute) },
            { typeof(uint), typeof(SMEStringPropertyAttribute) },
            { typeof(ulong), typeof(SMEStringPropertyAttribute) },
            { typeof(sbyte), typeof(SMEStringPropertyAttribute) },
            { typeof(float), typeof(SMEFloatPropertyAttribute) },
            { typeof(double), typeof(SMEDoublePropertyAttribute) },
            { typeof(DateTime), typeof(SMEDateTimePropertyAttribute) },
        };

        private static readonly Dictionary<string, Type> _oXSDTypes = new Dictionary<string, Type>
        {
            { "string", typeof(SMEStringPropertyAttribute) },
            { "normalizedString", typeof(SMENormalizedStringPropertyAttribute) },
            { "anyURI", typeof(SMEStringPropertyAttribute) },
            { "boolean", typeof(SMEBoolPropertyAttribute) },
            { "decimal", typeof(SMEDecimalPropertyAttribute) },
            { "double", typeof(SMEDoublePropertyAttribute) },
            { "float", typeof(SMEFloatPropertyAttribute) },
            { "byte", typeof(SMEBytePropertyAttribute) },
            { "short", typeof(SMEShortPropertyAttribute) },
            { "int", typeof(SMEIntegerPropertyAttribute) },
            { "integer", typeof(SMEIntegerPropertyAttribute) },
            { "long", typeof(SMELongPropertyAttribute) },
            { "date", typeof(SMEDateTimePropertyAttribute) },
            { "dateTime", typeof(SMEDateTimePropertyAttribute) },
            { "base64Binary", typeof(SMEBase64BinaryPropertyAttribute) },
            { "hexBinary", typeof(SMEHexBinaryPropertyAttribute) },
        };

        private static readonly Type[] _oNumericTypes = new Type[]
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal)
        };

        #region Schema and metadata
        /// <summary>
        /// Returns the local XSD name with the xs prefix.
        /// </summary>
        public static string FormatXS(string local)
        {
            return "xs:" + local;
        }

        /// <summary>
        /// The qualified XSD type that an attribute class restricts, from the XSD table above.
        /// </summary>
        public static string GetXSDataType(Type attributeClass)
        {
            foreach (KeyValuePair<string, Type> pair in _oXSDTypes)
            {
                if (pair.Value == attributeClass)
                {
                    return FormatXS(pair.Key);
                }
            }
            return FormatXS("string");
        }

        /// <summary>
        /// Returns whether the qualified name is given and has a local name.
        /// </summary>
        public static bool IsValidQualifiedName(XmlQualifiedName name)
        {
            return name != null && !string.IsNullOrEmpty(name.Name);
        }

        /// <summary>
        /// Returns whether the type ends a base type walk: none, object, ValueType, Enum or MarshalByRefObject.
        /// </summary>
        public static bool IsEndBaseType(Type type)
        {
            return type == null || type == typeof(object) || type == typeof(ValueType) || type == typeof(Enum) || type == typeof(MarshalByRefObject);
        }

        /// <summary>
        /// The parameterless constructor of the default metadata attribute for a CLR type (the item type of a
        /// collection of simple values), or null for classes. A value type missing from the table is a string.
        /// </summary>
        public static ConstructorInfo GetMetaDataConstructorFromType(Type type)
        {
            if (type != typeof(string) && !IsBlobType(type) && IsCollectionType(type) && !IsReferenceType(GetItemType(type)))
            {
                type = GetItemType(type);
            }
            type = GetUnderlyingType(type);
            if (type.IsEnum)
            {
                type = typeof(Enum);
            }
            Type attributeClass;
            if (!_oMetadataTypes.TryGetValue(type, out attributeClass) && type.IsValueType)
            {
                attributeClass = typeof(SMEStringPropertyAttribute);
            }
            return attributeClass != null ? attributeClass.GetConstructor(Type.EmptyTypes) : null;
        }

        /// <summary>
        /// Returns the parameterless constructor of the metadata attribute for a local XSD type name, or null when the table has none.
        /// </summary>
        public static ConstructorInfo GetMetaDataConstructorFromXSDType(string xsdLocalName)
        {
            Type attributeClass;
            return _oXSDTypes.TryGetValue(xsdLocalName, out attributeClass) ? attributeClass.GetConstructor(Type.EmptyTypes) : null;
        }

        /// <summary>
        /// The CLR type for a metadata entry: the runtime type of an object, else the one its DataType names.
        /// </summary>
        public static Type GetType(ISMEProperty property)
        {
            if (property is ISMERuntimeObjectProperty)
            {
                return typeof(object);
            }
            switch (property.DataType)
            {
                case "boolean": return typeof(bool);
                case "decimal": return typeof(decimal);
                case "double": return typeof(double);
                case "float": return typeof(float);
                case "byte": return typeof(byte);
                case "short": return typeof(short);
                case "int":
                case "integer": return typeof(int);
                case "long": return typeof(long);
                case "date":
                case "dateTime": return typeof(DateTime);
                case "base64Binary":
                case "hexBinary": return typeof(byte[]);
                default: return typeof(string);
            }
        }
        #endregion

        #region Type tests
        /// <summary>
        /// Returns whether the type is a Nullable&lt;T&gt;.
        /// </summary>
        public static bool IsNullableType(this Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// Returns the T of a Nullable&lt;T&gt;, else the type itself.
        /// </summary>
        public static Type GetUnderlyingType(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        /// <summary>
        /// Returns the item type of an array or IEnumerable&lt;T&gt;, else object.
        /// </summary>
        public static Type GetItemType(this Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            foreach (Type face in type.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    return face.GetGenericArguments()[0];
                }
            }
            return typeof(object);
        }

        /// <summary>
        /// Returns the item type of the property's type.
        /// </summary>
        public static Type GetItemType(PropertyInfo property)
        {
            return GetItemType(property.PropertyType);
        }

        /// <summary>
        /// Returns whether the type is enumerable and not a string.
        /// </summary>
        public static bool IsCollectionType(this Type type)
        {
            return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
        }

        /// <summary>
        /// Returns whether the type is an IList that is not an array.
        /// </summary>
        public static bool IsListType(this Type type)
        {
            return !type.IsArray && typeof(IList).IsAssignableFrom(type);
        }

        /// <summary>
        /// Returns whether the type is an array.
        /// </summary>
        public static bool IsArrayType(this Type type)
        {
            return type.IsArray;
        }

        /// <summary>
        /// Returns whether the type is a byte array.
        /// </summary>
        public static bool IsBlobType(this Type type)
        {
            return type == typeof(byte[]);
        }

        /// <summary>
        /// Returns whether the type is string.
        /// </summary>
        public static bool IsStringType(this Type type)
        {
            return type == typeof(string);
        }

        /// <summary>
        /// Returns whether the type is a Uri.
        /// </summary>
        public static bool IsUriType(this Type type)
        {
            return typeof(Uri).IsAssignableFrom(type);
        }

        /// <summary>
        /// A complex object: not a value type, string, Uri or blob. Collections count.
        /// </summary>
        public static bool IsReferenceType(this Type type)
        {
            return !type.IsValueType && !IsStringType(type) && !IsUriType(type) && !IsBlobType(type);
        }

        /// <summary>
        /// Returns whether the type, or the T of its Nullable&lt;T&gt;, is a number type.
        /// </summary>
        public static bool IsNumericType(this Type type)
        {
            return Array.IndexOf(_oNumericTypes, GetUnderlyingType(type)) >= 0;
        }

        /// <summary>
        /// Returns whether the type is DateTime.
        /// </summary>
        public static bool IsDateTimeType(this Type type)
        {
            return type == typeof(DateTime);
        }

        /// <summary>
        /// Returns whether the type is a nullable DateTime.
        /// </summary>
        public static bool IsNullableDateTimeType(this Type type)
        {
            return type == typeof(DateTime?);
        }

        /// <summary>
        /// Returns whether the type is an enum.
        /// </summary>
        public static bool IsEnumType(this Type type)
        {
            return type.IsEnum;
        }

        /// <summary>
        /// Returns whether the type is a nullable enum.
        /// </summary>
        public static bool IsNullableEnumType(this Type type)
        {
            return IsNullableType(type) && GetUnderlyingType(type).IsEnum;
        }

        /// <summary>
        /// Returns whether the type is bool.
        /// </summary>
        public static bool IsBooleanType(this Type type)
        {
            return type == typeof(bool);
        }

        /// <summary>
        /// Returns whether the type is a nullable bool.
        /// </summary>
        public static bool IsNullableBooleanType(this Type type)
        {
            return type == typeof(bool?);
        }
        #endregion

        #region Property tests
        /// <summary>
        /// Returns whether the property's type is a Nullable&lt;T&gt;.
        /// </summary>
        public static bool IsNullableType(this PropertyHolder property)
        {
            return IsNullableType(property.PropertyType);
        }

        /// <summary>
        /// Returns the T of the property's Nullable&lt;T&gt; type, else its type.
        /// </summary>
        public static Type GetUnderlyingType(this PropertyHolder property)
        {
            return GetUnderlyingType(property.PropertyType);
        }

        /// <summary>
        /// Returns the item type of the property's collection type.
        /// </summary>
        public static Type GetItemType(this PropertyHolder property)
        {
            return GetItemType(property.PropertyType);
        }

        /// <summary>
        /// Returns whether the property's type is a collection.
        /// </summary>
        public static bool IsCollectionType(this PropertyHolder property)
        {
            return IsCollectionType(property.PropertyType);
        }

        /// <summary>
        /// Returns whether the property's type is a list.
        /// </summary>
        public static bool IsListType(this PropertyHolder property)
        {
            return IsListType(property.PropertyType);
        }

        /// <summary>
        /// Returns whether the property's type is an array.
        /// </summary>
        public static bool IsArrayType(this PropertyHolder property)
        {
            return IsArrayType(property.PropertyType);
        }

        /// <summary>
        /// Returns whether the property's type is a byte array.
        /// </summary>
        public static bool IsBlobType(this PropertyHolder property)
        {
            return IsBlobType(property.PropertyType);
        }

        /// <summary>
        /// Returns whether the property's type is string.
        /// </summary>
        public static bool IsStringType(this PropertyHolder property)
        {
            return IsStringType(property.PropertyType);
        }

        /// <summary>
        /// Returns whether the property's type is a Uri.
        /// </summary>
        public static bool IsUriType(this PropertyHolder property)
        {
            return IsUriType(property.PropertyType);
        }

        /// <summary>
        /// Returns whether the property's type is a complex object.
        /// </summary>
        public static bool IsReferenceType(this PropertyHolder property)
        {
            return IsReferenceType(property.PropertyType);
        }

        /// <summary>
        /// A DateTime whose metadata says it holds a date only.
        /// </summary>
        public static bool IsDateType(this PropertyHolder property)
        {
            return property.PropertyType == typeof(DateTime) && property.Property.DataType == "date";
        }

        /// <summary>
        /// Returns whether the property is a nullable DateTime whose metadata says it holds a date only.
        /// </summary>
        public static bool IsNullableDateType(this PropertyHolder property)
        {
            return property.PropertyType == typeof(DateTime?) && property.Property.DataType == "date";
        }

        /// <summary>
        /// The decimal places that the number metadata states; SMEDecimalPropertyAttribute.DefaultDecimalPlaces,
        /// all digits, when it states none. Double and float metadata state none with zero places.
        /// </summary>
        public static int GetNumberOfDecimalPlaces(PropertyHolder property)
        {
            if (property.Property is ISMEDecimalProperty)
            {
                return ((ISMEDecimalProperty)property.Property).DecimalPlaces;
            }
            if (property.Property is ISMEDoubleProperty && ((ISMEDoubleProperty)property.Property).DecimalPlaces > 0)
            {
                return ((ISMEDoubleProperty)property.Property).DecimalPlaces;
            }
            if (property.Property is ISMEFloatProperty && ((ISMEFloatProperty)property.Property).DecimalPlaces > 0)
            {
                return ((ISMEFloatProperty)property.Property).DecimalPlaces;
            }
            return SMEDecimalPropertyAttribute.DefaultDecimalPlaces;
        }
        #endregion
    }
}
