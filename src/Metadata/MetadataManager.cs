/*
 * Builds and caches the metadata of CLR types and of XML schema types, and the type holders that
 * the generated readers and writers use. Metadata is cached before it loads, so a type that refers
 * to itself finds its own (still loading) metadata.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Builds and caches the metadata of CLR types and of schema types, and the type holders of CLR types.
    /// </summary>
    public static class MetadataManager
    {
        private static readonly object _oLock = new object();
        private static readonly Dictionary<Type, ISMERuntimeObjectProperty> _oTypeMetadata = new Dictionary<Type, ISMERuntimeObjectProperty>();
        private static readonly ConditionalWeakTable<XmlSchemaSet, Dictionary<XmlQualifiedName, ISMERuntimeObjectProperty>> _oSchemaMetadata = new ConditionalWeakTable<XmlSchemaSet, Dictionary<XmlQualifiedName, ISMERuntimeObjectProperty>>();
        private static readonly Dictionary<Type, TypeHolder[]> _oTypeHolders = new Dictionary<Type, TypeHolder[]>();

        /// <summary>
        /// The metadata of a CLR type, named by its [XmlRoot] or [XmlType] attribute, else by the type's name.
        /// </summary>
        public static ISMERuntimeObjectProperty GetMetadata(Type type)
        {
            lock (_oLock)
            {
                ISMERuntimeObjectProperty metadata;
                if (_oTypeMetadata.TryGetValue(type, out metadata))
                {
                    return metadata;
                }

                SMERuntimeObjectProperty loading = new SMERuntimeObjectProperty();
                _oTypeMetadata[type] = loading;
                try
                {
                    loading.Load(type, GetTypeName(type), null, SMERuntimeObjectProperty.LoadPrecedence.Type);
                }
                catch
                {
                    _oTypeMetadata.Remove(type);
                    throw;
                }
                return loading;
            }
        }

        /// <summary>
        /// The metadata of a named type (or global element) in a schema set.
        /// </summary>
        public static ISMERuntimeObjectProperty GetMetadata(XmlQualifiedName name, XmlSchemaSet schemaSet)
        {
            lock (_oLock)
            {
                Dictionary<XmlQualifiedName, ISMERuntimeObjectProperty> cache = _oSchemaMetadata.GetOrCreateValue(schemaSet);
                ISMERuntimeObjectProperty metadata;
                if (cache.TryGetValue(name, out metadata))
                {
                    return metadata;
                }

                SMERuntimeObjectProperty loading = new SMERuntimeObjectProperty();
                cache[name] = loading;
                try
                {
                    loading.Load(null, name, schemaSet, SMERuntimeObjectProperty.LoadPrecedence.XmlSchema);
                }
                catch
                {
                    cache.Remove(name);
                    throw;
                }
                return loading;
            }
        }

        /// <summary>
        /// The type's own [XmlRoot], else its own [XmlType], else an inherited [XmlRoot], else the type's name.
        /// </summary>
        private static XmlQualifiedName GetTypeName(Type type)
        {
            XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRootAttribute), false);
            if (root != null && !string.IsNullOrEmpty(root.ElementName))
            {
                return new XmlQualifiedName(root.ElementName, root.Namespace);
            }

            XmlTypeAttribute xmlType = (XmlTypeAttribute)Attribute.GetCustomAttribute(type, typeof(XmlTypeAttribute), false);
            if (xmlType != null && !string.IsNullOrEmpty(xmlType.TypeName))
            {
                return new XmlQualifiedName(xmlType.TypeName, xmlType.Namespace);
            }

            root = (XmlRootAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRootAttribute), true);
            if (root != null && !string.IsNullOrEmpty(root.ElementName))
            {
                return new XmlQualifiedName(root.ElementName, root.Namespace);
            }

            return new XmlQualifiedName(type.Name);
        }

        /// <summary>
        /// The prefixes a type declares through a static [XmlNamespaceDeclarations] member.
        /// </summary>
        public static XmlQualifiedName[] GetTypeNamespaces(Type type)
        {
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (PropertyInfo property in type.GetProperties(flags))
            {
                if (property.IsDefined(typeof(XmlNamespaceDeclarationsAttribute), true) && property.GetIndexParameters().Length == 0)
                {
                    return ToArray(property.GetValue(null, null) as XmlSerializerNamespaces);
                }
            }
            foreach (FieldInfo field in type.GetFields(flags))
            {
                if (field.IsDefined(typeof(XmlNamespaceDeclarationsAttribute), true))
                {
                    return ToArray(field.GetValue(null) as XmlSerializerNamespaces);
                }
            }
            return new XmlQualifiedName[0];
        }

        private static XmlQualifiedName[] ToArray(XmlSerializerNamespaces namespaces)
        {
            return namespaces == null ? new XmlQualifiedName[0] : namespaces.ToArray();
        }

        /// <summary>
        /// The metadata and the metadata of its base types, base first.
        /// </summary>
        public static IEnumerable<ISMERuntimeObjectProperty> GetMetadataChain(Type type, ISMERuntimeObjectProperty metadata)
        {
            List<ISMERuntimeObjectProperty> chain = new List<ISMERuntimeObjectProperty>();
            for (ISMERuntimeObjectProperty current = metadata; current != null; current = current.BaseType as ISMERuntimeObjectProperty)
            {
                chain.Insert(0, current);
            }
            return chain;
        }

        /// <summary>
        /// Returns a new, uncached type holder for a class in the hierarchy of a derived type.
        /// </summary>
        public static TypeHolder GetType(Type derivedType, Type type, ISMERuntimeObjectProperty metadata)
        {
            return new TypeHolder(derivedType, type, metadata);
        }

        /// <summary>
        /// One holder per class from the topmost base below the framework roots down to the type,
        /// base first. In an IDynamicObject type, the properties declared below the class that implements
        /// it, and metadata entries without a CLR property, are read and written by name, so plain
        /// dynamic objects serialize under the metadata of such a type.
        /// </summary>
        public static TypeHolder[] GetTypes(Type type)
        {
            lock (_oLock)
            {
                TypeHolder[] holders;
                if (_oTypeHolders.TryGetValue(type, out holders))
                {
                    return holders;
                }

                List<TypeHolder> list = new List<TypeHolder>();
                Type current = type;
                do
                {
                    list.Insert(0, GetType(type, current, GetMetadata(current)));
                    current = current.BaseType;
                }
                while (!TypeInfoHelper.IsEndBaseType(current));

                if (typeof(IDynamicObject).IsAssignableFrom(type))
                {
                    foreach (TypeHolder holder in list)
                    {
                        bool isDynamicClass = typeof(IDynamicObject).IsAssignableFrom(holder.Type.BaseType);
                        foreach (PropertyHolder property in new List<PropertyHolder>(holder))
                        {
                            if (!property.IsValid)
                            {
                                holder.SetPropertyHolder(new DynamicPropertyHolder(property.Property));
                            }
                            else if (isDynamicClass)
                            {
                                holder.SetPropertyHolder(new DynamicPropertyHolder(property.Property, property.PropertyType, property.GetCustomAttributes<Attribute>()));
                            }
                        }
                    }
                }

                holders = list.ToArray();
                _oTypeHolders[type] = holders;
                return holders;
            }
        }
    }
}
