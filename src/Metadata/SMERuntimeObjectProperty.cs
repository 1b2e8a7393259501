/*
 * Builds runtime metadata for an object type and writes it back out as XSD fragments. The metadata
 * can come from an XML Schema complex type, from reflection over a .NET type, or from both. Load
 * resolves the schema object, reads its attributes, inheritance and particle elements through
 * BeginLoadComplexType and LoadProperty, and falls back to the type's own public properties when
 * no particle is found. It then fills the ordered property list and the case-insensitive name map
 * before raising Loaded, which lets copies taken from a still-loading instance clone themselves
 * once it is complete. OnGetSchema and OnGetRelatedSchemaTypes write element and complexType
 * markup into a dictionary shared across the whole schema walk, and OnValidate checks values
 * through a validator class emitted at run time, then checks collection counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.XPath;

using Sage.Common.Metadata.Model;
using Sage.Utilities.DynamicCode;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// This class represents a runtime instance of <see cref="ISMERuntimeObjectProperty"/>.
    /// </summary>
    public class SMERuntimeObjectProperty : SMEPropertyAttribute, ISMERuntimeObjectProperty
    {
        /// <summary>
        /// Defines the precedence when loading metadata
        /// </summary>
        public enum LoadPrecedence
        {
            /// <summary>
            /// Any metadata located on the type has precedence over Xml Schema
            /// </summary>
            Type,
            /// <summary>
            /// Any metadata located in the Xml Schema has precedence over metadata located on the type
            /// </summary>
            XmlSchema,
        }

        /// <summary>
        /// This class contains constants used when generating xml schema
        /// </summary>
        internal static class XmlConstants
        {
            /// <summary>
            /// Represents the xml element xsd tag
            /// </summary>
            public const string Element = "element";
            /// <summary>
            /// Represents the xml name xsd property
            /// </summary>
            public const string Name = "name";
            /// <summary>
            /// Represents the xml sequence xsd tag
            /// </summary>
            public const string Sequence = "sequence";
            /// <summary>
            /// Represents the xml type xsd property
            /// </summary>
            public const string Type = "type";
            /// <summary>
            /// Represents the suffix used when this type is defined as single one
            /// </summary>
            public const string SingleSuffix = "--type";
            /// <summary>
            /// Represents the suffix used when this type is defined as a list of that type
            /// </summary>
            public const string ListSuffix = "--list";
            /// <summary>
            /// Represents the suffix used when this type is defined as an enumeration
            /// </summary>
            public const string EnumSuffix = "--enum";
            /// <summary>
            /// Represents the xml complexType xsd tag
            /// </summary>
            public const string ComplexType = "complexType";
            /// <summary>
            /// Represents the xml complexContent xsd tag
            /// </summary>
            public const string ComplexContent = "complexContent";
            /// <summary>
            /// Represents the xml extension xsd tag
            /// </summary>
            public const string Extension = "extension";
            /// <summary>
            /// Represents the xml base xsd property
            /// </summary>
            public const string Base = "base";
            /// <summary>
            /// Represents the xml entryType xsd property
            /// </summary>
            public const string EntryType = "entryType";
            /// <summary>
            /// Represents the xml all xsd tag
            /// </summary>
            public const string All = "all";
            /// <summary>
            /// Represents the xml simpleType xsd tag
            /// </summary>
            public const string SimpleType = "simpleType";
            /// <summary>
            /// Represents the xml list xsd tag
            /// </summary>
            public const string List = "list";
            /// <summary>
            /// Represents the xml restriction xsd tag
            /// </summary>
            public const string Restriction = "restriction";
            /// <summary>
            /// Represents the xml enumeration xsd tag
            /// </summary>
            public const string Enumeration = "enumeration";
            /// <summary>
            /// Represents the xml maxLength xsd tag
            /// </summary>
            public const string MaxLength = "maxLength";
            /// <summary>
            /// Represents the xml minLength xsd tag
            /// </summary>
            public const string MinLength = "minLength";
            /// <summary>
            /// Represents the xml averageLength xsd tag
            /// </summary>
            public const string AverageLength = "averageLength";
            /// <summary>
            /// Represents the xml length xsd tag
            /// </summary>
            public const string Length = "length";
            /// <summary>
            /// Represents the xml value xsd tag
            /// </summary>
            public const string Value = "value";
            /// <summary>
            /// Represents the xml nillable xsd property
            /// </summary>
            public const string Nillable = "nillable";
            /// <summary>
            /// Represents the xml minOccurs xsd property
            /// </summary>
            public const string MinOccurs = "minOccurs";
            /// <summary>
            /// Represents the xml maxOccurs xsd property
            /// </summary>
            public const string MaxOccurs = "maxOccurs";
            /// <summary>
            /// Represents the xml minInclusive xsd tag
            /// </summary>
            public const string MinInclusive = "minInclusive";
            /// <summary>
            /// Represents the xml maxInclusive xsd tag
            /// </summary>
            public const string MaxInclusive = "maxInclusive";
            /// <summary>
            /// Represents the xml pattern xsd tag
            /// </summary>
            public const string Pattern = "pattern";
            /// <summary>
            /// Represents the xml fractionDigits xsd tag
            /// </summary>
            public const string FractionDigits = "fractionDigits";
            /// <summary>
            /// Represents the xml totalDigits xsd tag
            /// </summary>
            public const string TotalDigits = "totalDigits";
            /// <summary>
            /// Represents the xml unbounded xsd property
            /// </summary>
            public const string Unbounded = "unbounded";
        }

        private const string AtomXSD = "atom.xsd";
        private const string XmlXSD = "xml.xsd";

        private const string relationshipAttribute = "relationship";

        /// <summary>
        /// Resource-level metadata. Load resets it to a new SMEResourceAttribute and, when
        /// properties come from reflection, replaces it with the type's SMEResourceAttribute.
        /// OnLoadUnhandledAttribute forwards schema attributes to it, and OnGetRelatedSchemaTypes
        /// writes its schema attributes onto the type's element.
        /// </summary>
        private ISMEResource _oResourceInfo;
        /// <summary>
        /// Keeps load order: attribute properties first, then particle elements or reflected
        /// properties. Properties exposes this order, and the generated validator indexes into it
        /// by position.
        /// </summary>
        private List<ISMEProperty> _oProperties;
        /// <summary>
        /// Case-insensitive name index over the same objects. A duplicate name keeps both entries
        /// in the list, but the map points at the later one.
        /// </summary>
        private Dictionary<string, ISMEProperty> _oNameToProperty;
        /// <summary>
        /// Prefix to namespace mappings gathered from the type and from every schema of the type's
        /// namespace. Schema output uses them to find the prefix for Namespace.
        /// </summary>
        private XmlNamespaceManager _oNamespaces;
        /// <summary>
        /// Metadata of the inherited type, from a complexContent extension, a simpleContent base,
        /// or the reflected CLR base type. The indexer, the schema writer and the validator fall
        /// back to it for members not declared here.
        /// </summary>
        private ISMEProperty _oBaseType;
        /// <summary>
        /// Schema or CLR type name. It may already end in --type or --list, which GetXSDType keeps
        /// and NormaliseName strips.
        /// </summary>
        private string _strTypeName;
        private IXmlPropertyGroup _oPropertyGrouping;
        /// <summary>
        /// When IsCollection is set, the schema output gets a --list type and OnValidate checks the
        /// MinOccurs/MaxOccurs counts.
        /// </summary>
        private ISMERelationshipProperty _oRelationshipInformation;
        /// <summary>
        /// True from the start of Load until OnLoaded. A copy taken while it is true defers cloning
        /// until Loaded fires.
        /// </summary>
        private bool _bLoading = false;
        /// <summary>
        /// The instance this one was copied from, when it is an SMERuntimeObjectProperty; null for
        /// a loaded original. GetElementName and OnGetSchema use it to name the shared type
        /// definition.
        /// </summary>
        private SMERuntimeObjectProperty _oSource;
        /// <summary>
        /// Generated lazily from the runtime type of the first non-null item validated, then reused
        /// by every later OnValidate call on this metadata.
        /// </summary>
        private ITypeValidator _oValidator;

        #region Xml Schema Construction helpers

        /// <summary>
        /// Prefixes the name with the fixed sme prefix and a colon, e.g. "price" gives "sme:price".
        /// </summary>
        internal static string FormatSME(string name)
        {
            return string.Format("{0}:{1}", "sme", name);
        }

        /// <summary>
        /// Appends the suffix with no separator, e.g. ("order", "--type") gives "order--type".
        /// </summary>
        internal static string FormatSingleType(string name, string suffix)
        {
            return string.Format("{0}{1}", name, suffix);
        }

        /// <summary>
        /// e.g. "order" gives "order--list"; NormaliseName removes this suffix again.
        /// </summary>
        internal static string FormatListType(string name)
        {
            return string.Format("{0}{1}", name, XmlConstants.ListSuffix);
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="SMERuntimeObjectProperty"/> class.
        /// </summary>
        public SMERuntimeObjectProperty()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="SMERuntimeObjectProperty"/> class.
        /// </summary>
        public SMERuntimeObjectProperty(ISMERuntimeObjectProperty source)
            : base(source)
        {
            // _oSource stays null for a source of any other ISMERuntimeObjectProperty
            // implementation, and such a source is cloned at once because it cannot report
            // IsLoading.
            _oSource = source as SMERuntimeObjectProperty;
            if (_oSource != null && _oSource.IsLoading) // Don't load until source is loaded.
            {
                // A source in the middle of Load has no property list yet, and Clone reads
                // source.Properties, so the copy subscribes to Loaded instead. Clone_Loaded then
                // clones and unsubscribes when OnLoaded fires. Until then this copy's list and map
                // are null.
                _oSource.Loaded += new LoadedEventDelegate(Clone_Loaded);
                return;
            }

            Clone(source);
        }

        /// <summary>
        /// Loads the specified type and XmlQualifiedName.
        /// </summary>
        /// <param name="type">The Type.</param>
        /// <param name="name">The Name.</param>
        /// <param name="schemaSet">The XML Schema Set.</param>
        /// <param name="precedence">The load precedence.</param>
        public void Load(Type type, XmlQualifiedName name, XmlSchemaSet schemaSet, LoadPrecedence precedence)
        {
            // Set first, so any copy of this instance taken before OnLoaded at the end of this
            // method defers its clone.
            _bLoading = true;

            // A new namespace manager and resource info on every call, so a repeated Load does not
            // carry prefixes or resource attributes over from the previous one.
            _oNamespaces = new XmlNamespaceManager(new NameTable());
            _oResourceInfo = new SMEResourceAttribute();

            if (type != null)
            {
                // The XmlRootAttribute element name is only a first guess at Name; a valid
                // qualified name below overrides it.
                XmlRootAttribute[] roots = (XmlRootAttribute[])type.GetCustomAttributes(typeof(XmlRootAttribute), true);
                if (roots.Length > 0)
                {
                    this.Name = roots[0].ElementName;
                }

                // Registers the type's prefixed namespaces and skips entries with an empty name.
                // Only when the type yields no namespaces at all is the qualified name's namespace
                // registered as the default (empty prefix).
                XmlQualifiedName[] oNamespaces = MetadataManager.GetTypeNamespaces(type);
                if (oNamespaces.Length > 0)
                {
                    foreach (XmlQualifiedName qName in oNamespaces)
                    {
                        if (string.IsNullOrEmpty(qName.Name))
                        {
                            continue;
                        }

                        _oNamespaces.AddNamespace(qName.Name, qName.Namespace);
                    }
                }
                else if (!string.IsNullOrEmpty(name.Namespace))
                {
                    _oNamespaces.AddNamespace(string.Empty, name.Namespace);
                }
            }

            // A valid qualified name sets type name, Namespace and Name. Otherwise the CLR short
            // name becomes the type name, and Name is filled from it further down if still empty.
            if (TypeInfoHelper.IsValidQualifiedName(name))
            {
                _strTypeName = name.Name;
                this.Namespace = name.Namespace;
                this.Name = name.Name;
            }
            else if (type != null)
            {
                _strTypeName = type.Name;
            }

            // Without a schema set, or with no match, this is null. An element or attribute match
            // comes back already reduced to its type. Any result that is not a complex type leaves
            // particle null, so properties come from reflection instead. When the match is an
            // element, its unhandled attributes are also loaded onto this instance.
            XmlSchemaObject oSchemaObject = GetSchemaObject(name, schemaSet);
            XmlSchemaComplexType complexType = oSchemaObject as XmlSchemaComplexType;
            XmlSchemaParticle particle;
            List<ISMEProperty> properties = new List<ISMEProperty>();

            // Load Complex Schema Type
            if (complexType != null)
            {
                // Attribute properties are added to the list inside this call, so they come before
                // the particle's element properties.
                particle = BeginLoadComplexType(properties, complexType, schemaSet);
            }
            else
            {
                particle = null;
            }

            // Make sure the name is set
            if (string.IsNullOrEmpty(this.Name))
            {
                this.Name = _strTypeName;
            }

            // Set the base type
            if (_oBaseType == null && type != null && !TypeInfoHelper.IsEndBaseType(type.BaseType))
            {
                try
                {
                    _oBaseType = MetadataManager.GetMetadata(type.BaseType);
                }
                catch
                {
                    _oBaseType = null;
                }
            }
            
            // Load Particle
            if (particle != null)
            {
                // Only group particles (sequence, choice, all) are walked, and only their direct
                // element items. Nested groups, any and group references add nothing. Because
                // particle is not null, the reflection branch is skipped even if nothing is added
                // here.
                XmlSchemaGroupBase group = particle as XmlSchemaGroupBase;
                if (group != null)
                {
                    foreach (XmlSchemaObject groupItem in group.Items)
                    {
                        XmlSchemaElement element = groupItem as XmlSchemaElement;
                        if (element != null)
                        {
                            // Keeps the referring element so that LoadProperty can apply its own
                            // unhandled attributes after those of the referenced declaration.
                            XmlSchemaElement originalElement = element;

                            // A ref= element resolves to the first global element with that name
                            // among the schemas of the ref's namespace. If none is found, the
                            // referring element itself is used.
                            if (!element.RefName.IsEmpty)
                            {
                                foreach (XmlSchema referenceSchema in GetSchemas(element.RefName, schemaSet))
                                {
                                    XmlSchemaElement refElement = referenceSchema.Elements[element.RefName] as XmlSchemaElement;
                                    if (refElement != null)
                                    {
                                        element = refElement;
                                        break;
                                    }
                                }
                            }

                            // The CLR property is matched by the element's local name through
                            // Type.GetProperty, which is case-sensitive. For a ref element this is
                            // the referenced element's name. The result is null when the type is
                            // absent or has no such public property.
                            ISMEProperty property = LoadProperty(element, originalElement, type == null ? null : type.GetProperty(element.Name), schemaSet, precedence);
                            if (property != null)
                            {
                                properties.Add(property);
                            }
                        }
                    }
                }
            }
            else if (type != null)
            {
                // Takes the type's SMEResourceAttribute, inherited ones included. With several,
                // the last one enumerated wins.
                foreach (SMEResourceAttribute attribute in type.GetCustomAttributes(typeof(SMEResourceAttribute), true))
                {
                    _oResourceInfo = attribute;
                }

                PropertyInfo[] typeProperties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
                foreach (PropertyInfo property in typeProperties)
                {
                    // Skips inherited properties; those belong to the base type's metadata,
                    // reached through _oBaseType.
                    if (property.DeclaringType != type)
                    {
                        continue;
                    }

                    // Indexers are skipped because they cannot be read without arguments.
                    if (property.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }

                    if (property.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length > 0)
                    {
                        continue;
                    }

                    // Reflection-only properties always use Type precedence, so their names come
                    // from the property and its Xml* attributes.
                    ISMEProperty loadProperty = LoadProperty(null, null, property, schemaSet, LoadPrecedence.Type);
                    if (loadProperty != null)
                    {
                        properties.Add(loadProperty);
                    }
                }
            }

            // Find XmlPropertyGroups
            FindGroupDerivedAttributes(type);

            // Add Properties
            _oProperties = new List<ISMEProperty>();
            // Both collections are assigned only here, just before OnLoaded, so Properties and the
            // indexer need a completed load. The map is case-insensitive, e.g. "Name" and "name"
            // hit the same entry.
            _oNameToProperty = new Dictionary<string, ISMEProperty>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ISMEProperty property in properties)
            {
                AddProperty(property);
            }

            // Clears the loading flag and raises Loaded, so deferred copies can now clone this
            // complete instance.
            OnLoaded();
        }

        /// <summary>
        /// Appends to the ordered list and indexes the property by Name. It needs the collections
        /// created by Load or Clone, so it can only run after one of them. A later property with
        /// the same name, ignoring case, replaces the earlier one in the map only.
        /// </summary>
        internal void AddProperty(ISMEProperty property)
        {
            _oProperties.Add(property);
            _oNameToProperty[property.Name] = property;
        }

        #region Load Properties

        /// <summary>
        /// Builds metadata for one member, first from the schema element, then from the reflected
        /// property, and returns null when neither yields any. Reflection can replace the schema
        /// result: a relationship attribute always does, and when the schema gave nothing the first
        /// SMEPropertyAttribute or a default built from the property type is used. precedence
        /// decides whether the CLR name and Xml* attribute names override the names from the
        /// schema.
        /// </summary>
        private ISMEProperty LoadProperty(XmlSchemaElement element, XmlSchemaElement originalElement, PropertyInfo property, XmlSchemaSet schemaSet, LoadPrecedence precedence)
        {
            ISMEProperty oMetadata = null;
            bool bIsRelationship;

            // Load from the Xml Schema
            if (element != null)
            {
                // Dispatches on the element's declared type name: XSD built-ins, known simple
                // types, or schema-defined types.
                oMetadata = GetMetadataProperty(element.SchemaTypeName, element.QualifiedName, schemaSet);
                if (oMetadata != null)
                {
                    bIsRelationship = false;
                    // Applies every unhandled attribute to the metadata. If any of them is a
                    // relationship attribute, the element is also wrapped as a relationship below.
                    if (element.UnhandledAttributes != null && element.UnhandledAttributes.Length > 0)
                    {
                        foreach (XmlAttribute attribute in element.UnhandledAttributes)
                        {
                            if (SMERelationshipPropertyAttribute.IsRelationshipAttribute(attribute.LocalName))
                            {
                                bIsRelationship = true;
                            }

                            oMetadata.LoadUnhandledAttribute(attribute);
                        }
                    }

                    if (bIsRelationship)
                    {
                        // The wrapper takes the label, name and namespace. For object metadata it
                        // is attached as RelationshipInformation; for any other metadata it
                        // replaces the metadata as the returned value.
                        SMERelationshipPropertyAttribute oRelationship = new SMERelationshipPropertyAttribute(oMetadata.Label, RelationshipType.Association);
                        oRelationship.Name = oMetadata.Name;
                        oRelationship.Namespace = oMetadata.Namespace;

                        // A referring element with no attributes of its own takes those of the element it refers to.
                        foreach (XmlAttribute attribute in originalElement.UnhandledAttributes ?? element.UnhandledAttributes)
                        {
                            // Each attribute is loaded onto the relationship wrapper as well, so
                            // its relationship-specific settings are read from the same source.
                            oRelationship.LoadUnhandledAttribute(attribute);
                        }

                        if (oMetadata is SMERuntimeObjectProperty)
                        {
                            ((SMERuntimeObjectProperty)oMetadata).RelationshipInformation = oRelationship;
                        }
                        else
                        {
                            oMetadata = oRelationship;
                        }
                    }

                    // For a ref= element, the referring element's own attributes are applied last,
                    // after the referenced declaration's.
                    if (originalElement != null && originalElement != element && originalElement.UnhandledAttributes != null && originalElement.UnhandledAttributes.Length > 0)
                    {
                        foreach (XmlAttribute attribute in originalElement.UnhandledAttributes)
                        {
                            oMetadata.LoadUnhandledAttribute(attribute);
                        }
                    }

                    // An unbounded element marks this containing type, not the member, as a
                    // collection relationship. This happens only when no relationship info exists
                    // yet, and it makes GetXSDType emit the --list form.
                    if (element.MaxOccursString == XmlConstants.Unbounded && _oRelationshipInformation == null)
                    {
                        _oRelationshipInformation = new SMERelationshipPropertyAttribute();
                        _oRelationshipInformation.IsCollection = true;
                    }
                }

                if (oMetadata == null)
                {
                    // With no schema metadata, reflection sets the name and the Xml* overrides as
                    // if the property were loaded from the type.
                    precedence = LoadPrecedence.Type;
                }
            }

            // Load from Metadata attribute
            if (property != null)
            {
                // Inherited attributes are included.
                SMEPropertyAttribute[] attributes = (SMEPropertyAttribute[])property.GetCustomAttributes(typeof(SMEPropertyAttribute), true);

                foreach(SMEPropertyAttribute attribute in attributes)
                {
                    // A relationship attribute takes over even when the schema produced metadata.
                    // For a value-type property BuildRelationshipMetadata returns null, and the
                    // first attribute is used below instead.
                    if(attribute is ISMERelationshipProperty){
                        oMetadata = BuildRelationshipMetadata(property);
                        break;
                    }
                }             
                
                if (oMetadata == null)
                {
                    if (attributes.Length > 0)
                    {
                        // The first attribute instance found becomes the metadata object, and the
                        // steps below modify it directly.
                        oMetadata = attributes[0];
                    }
                    else
                    {
                        // Create metadata
                        oMetadata = BuildDefaultMetadata(property);
                    }
                }

                // With Type precedence the CLR property name comes first, then XmlAttribute,
                // XmlElement, XmlArrayItem and XmlArray names override it. A Nullable<T> property
                // makes the metadata nillable, and an empty namespace takes this type's Namespace.
                if (precedence == LoadPrecedence.Type)
                {
                    oMetadata.Name = property.Name;

                    if (TypeInfoHelper.IsNullableType(property.PropertyType))
                    {
                        oMetadata.Nillable = true;
                    }

                    if (string.IsNullOrEmpty(oMetadata.Namespace))
                    {
                        oMetadata.Namespace = this.Namespace;
                    }

                    // An XmlAttribute marks the member as an attribute. Its AttributeName, when
                    // set, replaces the CLR name; an empty one keeps the CLR name.
                    XmlAttributeAttribute[] attributeAttributes = (XmlAttributeAttribute[])property.GetCustomAttributes(typeof(XmlAttributeAttribute), true);
                    if (attributeAttributes.Length > 0)
                    {
                        oMetadata.IsAttribute = true;

                        if (!string.IsNullOrEmpty(attributeAttributes[0].AttributeName))
                        {
                            oMetadata.Name = attributeAttributes[0].AttributeName;
                        }
                    }
                    else
                    {
                        // The XmlElement namespace is applied first, then the XmlElement name.
                        // Without an XmlElement name, the XmlArrayItem name and then the XmlArray
                        // name are applied, so XmlArray wins when both are set. e.g.
                        // [XmlArray("Lines"), XmlArrayItem("Line")] ends with Name "Lines".
                        XmlElementAttribute[] elementAttributes = (XmlElementAttribute[])property.GetCustomAttributes(typeof(XmlElementAttribute), true);
                        if (elementAttributes.Length > 0 && !string.IsNullOrEmpty(elementAttributes[0].Namespace))
                        {
                            oMetadata.Namespace = elementAttributes[0].Namespace;
                        }
                        if (elementAttributes.Length > 0 && !string.IsNullOrEmpty(elementAttributes[0].ElementName))
                        {
                            oMetadata.Name = elementAttributes[0].ElementName;
                        }
                        else
                        {
                            XmlArrayItemAttribute[] arrayItemAttributes = (XmlArrayItemAttribute[])property.GetCustomAttributes(typeof(XmlArrayItemAttribute), true);
                            if (arrayItemAttributes.Length > 0 && !string.IsNullOrEmpty(arrayItemAttributes[0].ElementName))
                            {
                                oMetadata.Name = arrayItemAttributes[0].ElementName;
                            }
                            XmlArrayAttribute[] arrayAttributes = (XmlArrayAttribute[])property.GetCustomAttributes(typeof(XmlArrayAttribute), true);
                            if (arrayAttributes.Length > 0 && !string.IsNullOrEmpty(arrayAttributes[0].ElementName))
                            {
                                oMetadata.Name = arrayAttributes[0].ElementName;
                            }
                            else
                            {
                                XmlAttributeAttribute[] altAttributeAttributes = (XmlAttributeAttribute[])property.GetCustomAttributes(typeof(XmlAttributeAttribute), true);
                                if (altAttributeAttributes.Length > 0 && !string.IsNullOrEmpty(altAttributeAttributes[0].AttributeName))
                                {
                                    oMetadata.Name = altAttributeAttributes[0].AttributeName;
                                    oMetadata.IsAttribute = true;
                                }
                            }
                        }
                    }
                }

                // Metadata based on SMEPropertyAttribute then reads what it needs from the CLR
                // property itself, whatever the precedence.
                SMEPropertyAttribute ptyAttrib = oMetadata as SMEPropertyAttribute;
                if (ptyAttrib != null)
                {
                    ptyAttrib.LoadProperty(property);
                }
            }

            return oMetadata;
        }

        /// <summary>
        /// Describes a class or interface property by the metadata of its item type: for
        /// ICollection properties the type from TypeInfoHelper.GetItemType, otherwise the property
        /// type itself. Value types return null. The result is a new SMERuntimeObjectProperty built
        /// from that type's metadata, so the relationship, label and namespace set here go to this
        /// member's object and not to the type-level metadata.
        /// </summary>
        private ISMEProperty BuildRelationshipMetadata(PropertyInfo property)
        {
            if (!property.PropertyType.IsClass && !property.PropertyType.IsInterface)
            {
                return null;
            }

            SMERuntimeObjectProperty oMetadata;
            Type oItemType;

            if (typeof(ICollection).IsAssignableFrom(property.PropertyType))
            {
                oItemType = TypeInfoHelper.GetItemType(property);
            }
            else
            {
                oItemType = property.PropertyType;
            }

            // When the item type's metadata is still loading, the copy fills in later through
            // Loaded. RelationshipInformation set below is then kept, because Clone does not
            // replace relationship info that is already present.
            oMetadata = new SMERuntimeObjectProperty(MetadataManager.GetMetadata(oItemType));

            // Load Relationship Information
            SMERelationshipPropertyAttribute[] attributes = (SMERelationshipPropertyAttribute[])property.GetCustomAttributes(typeof(SMERelationshipPropertyAttribute), false);
            // Only attributes declared directly on the property are read (inherit false). The
            // attribute object itself is stored, and its label and namespace, when set, override
            // the ones taken from the copied metadata.
            if (attributes.Length > 0)
            {
                oMetadata.RelationshipInformation = attributes[0];
                if (!string.IsNullOrEmpty(oMetadata.RelationshipInformation.Label))
                {
                    oMetadata.Label = oMetadata.RelationshipInformation.Label;
                }
                if (!string.IsNullOrEmpty(oMetadata.RelationshipInformation.Namespace))
                {
                    oMetadata.Namespace = oMetadata.RelationshipInformation.Namespace;
                }
            }

            return oMetadata;
        }

        /// <summary>
        /// Arrays that TypeInfoHelper does not count as blob types are described by their element
        /// type. Any enum type maps to typeof(Enum), so a single metadata class serves all enums. A
        /// type with no metadata constructor is treated as a related object through
        /// BuildRelationshipMetadata.
        /// </summary>
        private ISMEProperty BuildDefaultMetadata(PropertyInfo property)
        {
            Type oType = property.PropertyType;
            if (property.PropertyType.IsArray && !TypeInfoHelper.IsBlobType(property.PropertyType))
            {
                oType = property.PropertyType.GetElementType();
            }
            if (TypeInfoHelper.IsEnumType(oType))
            {
                oType = typeof(Enum);
            }

            ConstructorInfo constructor = TypeInfoHelper.GetMetaDataConstructorFromType(oType);
            ISMEProperty oMetadata;
            if (constructor == null)
            {
                oMetadata = BuildRelationshipMetadata(property);
            }
            else
            {
                // Invokes the parameterless metadata constructor found by TypeInfoHelper.
                oMetadata = (ISMEProperty)constructor.Invoke(null);
            }

            return oMetadata;
        }

        #endregion Load Properties

        #region Load Schema

        /// <summary>
        /// Reads a complex type's own parts and returns the particle whose elements Load turns into
        /// properties. Attribute properties are added to the list here. For a complexContent
        /// extension, the extension's particle replaces the type's own particle and the base type
        /// becomes _oBaseType. Unhandled attributes on the complex type go to this instance and its
        /// resource info.
        /// </summary>
        private XmlSchemaParticle BeginLoadComplexType(IList<ISMEProperty> properties, XmlSchemaComplexType complexType, XmlSchemaSet schemaSet)
        {
            // The schema's type name and namespace replace those set earlier in Load from the CLR
            // type or the qualified name; Name is left as it is.
            _strTypeName = complexType.Name;
            XmlQualifiedName name = complexType.QualifiedName;
            this.Namespace = name.Namespace;

            // Try and insulate from prefix use
            foreach (XmlSchema schema in GetSchemas(complexType.QualifiedName, schemaSet))
            {
                // Registers the prefixes of every schema in the type's namespace and skips the
                // default namespace. AddNamespace replaces an existing mapping for the same
                // prefix, so when schemas disagree, the last one enumerated wins.
                foreach (XmlQualifiedName qName in schema.Namespaces.ToArray())
                {
                    if (string.IsNullOrEmpty(qName.Name))
                    {
                        continue;
                    }

                    _oNamespaces.AddNamespace(qName.Name, qName.Namespace);
                }
            }

            XmlSchemaContentModel content = complexType.ContentModel;

            XmlSchemaComplexContent complexContent = content as XmlSchemaComplexContent;
            XmlSchemaSimpleContent simpleContent = content as XmlSchemaSimpleContent;
            XmlSchemaParticle particle = complexType.Particle;

            // Attributes declared on the type itself come before any attributes declared in an
            // extension.
            if (complexType.Attributes.Count > 0)
            {
                LoadAttributes(properties, complexType.Attributes, schemaSet);
            }

            // Load ComplexContent (Inheritance)
            if (complexContent != null)
            {
                // Only extensions with a valid base name are read; a restriction's content is not
                // used here.
                XmlSchemaComplexContentExtension extension = complexContent.Content as XmlSchemaComplexContentExtension;
                if (extension != null && TypeInfoHelper.IsValidQualifiedName(extension.BaseTypeName))
                {
                    XmlQualifiedName baseTypeName = extension.BaseTypeName;

                    try
                    {
                        // Any failure to get the base metadata leaves _oBaseType null, and Load
                        // may then use the reflected CLR base type instead.
                        _oBaseType = MetadataManager.GetMetadata(baseTypeName, schemaSet);
                    }
                    catch
                    {
                        _oBaseType = null;
                    }

                    // Only the extension's own particle is read. Elements of the base type are
                    // reached through _oBaseType, by the indexer, the schema chain and the
                    // validator, not copied into this list.
                    particle = extension.Particle;
                    if (extension.Attributes.Count > 0)
                    {
                        LoadAttributes(properties, extension.Attributes, schemaSet);
                    }
                }
            }
            // Load SimpleContent (Inheritance)
            if (simpleContent != null)
            {
                // The simple base is looked up only by its local name through
                // GetXSDMetadataProperty; its namespace is not checked. Unlike the complexContent
                // case, the call is not wrapped in a try.
                XmlSchemaSimpleContentExtension extension = simpleContent.Content as XmlSchemaSimpleContentExtension;
                if (extension != null && TypeInfoHelper.IsValidQualifiedName(extension.BaseTypeName))
                {
                    _oBaseType = GetXSDMetadataProperty(extension.BaseTypeName, extension.BaseTypeName);
                }

                // Attributes of a simple content extension are loaded even when its base name is
                // not valid.
                if (extension != null && extension.Attributes.Count > 0)
                {
                    LoadAttributes(properties, extension.Attributes, schemaSet);
                }
            }

            if (complexType.UnhandledAttributes != null && complexType.UnhandledAttributes.Length > 0)
            {
                foreach (XmlAttribute attribute in complexType.UnhandledAttributes)
                {
                    // Goes through OnLoadUnhandledAttribute, which also passes each attribute to
                    // the resource info created at the start of Load.
                    LoadUnhandledAttribute(attribute);
                }
            }

            return particle;
        }

        /// <summary>
        /// Turns schema attribute declarations into properties flagged IsAttribute, recursing into
        /// attribute group references. Groups that cannot be found, attributes without a name, and
        /// types with no metadata are skipped without error.
        /// </summary>
        private void LoadAttributes(IList<ISMEProperty> properties, XmlSchemaObjectCollection schemaProperties, XmlSchemaSet schemaSet)
        {
            foreach (XmlSchemaObject schemaProperty in schemaProperties)
            {
                XmlSchemaAttributeGroupRef groupRef = schemaProperty as XmlSchemaAttributeGroupRef;
                if (groupRef != null)
                {
                    XmlSchemaAttributeGroup group = GetSchemaObject(groupRef.RefName, schemaSet) as XmlSchemaAttributeGroup;
                    if (group != null)
                    {
                        LoadAttributes(properties, group.Attributes, schemaSet);
                    }
                    continue;
                }

                XmlSchemaAttribute xmlAttribute = schemaProperty as XmlSchemaAttribute;
                if (xmlAttribute != null)
                {
                    string name = xmlAttribute.QualifiedName.Name;
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }

                    XmlQualifiedName type;
                    // For a ref= attribute, the referenced global attribute's name is passed as
                    // the type. GetSchemaObject reduces it to that attribute's type, or returns
                    // the attribute itself when its type is an XSD built-in, and
                    // GetMetadataProperty then follows its SchemaTypeName.
                    if (!xmlAttribute.RefName.IsEmpty)
                    {
                        type = xmlAttribute.RefName;
                    }
                    else
                    {
                        type = xmlAttribute.SchemaTypeName;
                    }

                    ISMEProperty attribute = GetMetadataProperty(type, xmlAttribute.QualifiedName, schemaSet);
                    if (attribute != null)
                    {
                        // Namespace comes from the compiled qualified name, which is empty for
                        // unqualified local attributes.
                        attribute.IsAttribute = true;
                        attribute.Namespace = xmlAttribute.QualifiedName.Namespace;

                        properties.Add(attribute);
                    }
                }
            }
        }
        #endregion Load Schema

        #region Construct Metadata
        /// <summary>
        /// Dispatch order: XSD built-ins map to a metadata class by their local type name;
        /// SMESimpleTypes names come next; anything else is looked up in the schema set and
        /// followed as an attribute, simple type or complex type. Returns null when nothing
        /// matches, e.g. a type name absent from the schema set.
        /// </summary>
        private ISMEProperty GetMetadataProperty(XmlQualifiedName type, XmlQualifiedName name, XmlSchemaSet schemaSet)
        {
            ISMEProperty metadata = null;
            if (type.Namespace == XmlSchema.Namespace)
            {
                metadata = GetXSDMetadataProperty(type, name);
            }
            else if(SMESimpleTypes.IsSimpleType(type))
            {
                metadata = GetSMESimpleXSDMetadataProperty(type, name);
            }
            else
            {
                XmlSchemaObject xmlObject = GetSchemaObject(type, schemaSet);

                XmlSchemaAttribute xmlAttribute = xmlObject as XmlSchemaAttribute;
                if (xmlAttribute != null)
                {
                    // Reached when GetSchemaObject returns a global attribute typed by an XSD
                    // built-in; the recursion resolves its built-in type.
                    metadata = GetMetadataProperty(xmlAttribute.SchemaTypeName, name, schemaSet);
                }

                XmlSchemaSimpleType simpleType = xmlObject as XmlSchemaSimpleType;
                if (simpleType != null)
                {
                    metadata = GetMetadataProperty(simpleType, name, schemaSet);
                }

                XmlSchemaComplexType complexType = xmlObject as XmlSchemaComplexType;
                if (complexType != null)
                {
                    metadata = GetMetadataProperty(complexType, name, schemaSet);
                }
            }

            return metadata;
        }

        /// <summary>
        /// Only restrictions are understood: the base type's metadata is built and each facet is
        /// loaded onto it, e.g. a restriction of xs:string with maxLength 50 gives string metadata
        /// carrying that facet. List and union simple types return null, so the schema supplies no
        /// metadata for such members.
        /// </summary>
        private ISMEProperty GetMetadataProperty(XmlSchemaSimpleType simpleType, XmlQualifiedName name, XmlSchemaSet schemaSet)
        {
            ISMEProperty property = null;
            XmlSchemaSimpleTypeRestriction restriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            if (restriction != null)
            {
                // When the base is itself a restricted simple type, this recursion loads its
                // facets first, so inner facets are applied before the outer ones.
                property = GetMetadataProperty(restriction.BaseTypeName, name, schemaSet);
                if (property != null)
                {
                    foreach (XmlSchemaObject oFacet in restriction.Facets)
                    {
                        XmlSchemaFacet facet = (XmlSchemaFacet)oFacet;
                        property.LoadFacet(facet);
                    }
                }
            }

            return property;
        }

        /// <summary>
        /// Wraps the type-level metadata in a new copy named after the element or attribute, so one
        /// type used by several members gives each member its own name and namespace. A copy of a
        /// type that is still loading defers its clone until that load completes.
        /// </summary>
        private ISMEProperty GetMetadataProperty(XmlSchemaComplexType complexType, XmlQualifiedName name, XmlSchemaSet schemaSet)
        {
            ISMERuntimeObjectProperty metadata = MetadataManager.GetMetadata(complexType.QualifiedName, schemaSet);

            ISMEProperty property;
            if (metadata != null)
            {
                property = new SMERuntimeObjectProperty(metadata);
                property.Name = name.Name;
                property.Namespace = name.Namespace;
            }
            else
            {
                property = null;
            }

            return property;
        }

        /// <summary>
        /// Picks a metadata class from the XSD type's local name only, e.g. "decimal", and records
        /// that name as DataType. Returns null when TypeInfoHelper knows no class for the name.
        /// </summary>
        private ISMEProperty GetXSDMetadataProperty(XmlQualifiedName type, XmlQualifiedName name)
        {
            ConstructorInfo constructor = TypeInfoHelper.GetMetaDataConstructorFromXSDType(type.Name);
            if (constructor == null)
            {
                return null;
            }

            ISMEProperty property = (ISMEProperty)constructor.Invoke(null);
            property.Name = name.Name;
            property.Namespace = name.Namespace;

            property.DataType = type.Name;

            return property;
        }

        /// <summary>
        /// Same as the XSD variant, but DataType is left as the constructed class sets it.
        /// </summary>
        private ISMEProperty GetSMESimpleXSDMetadataProperty(XmlQualifiedName type, XmlQualifiedName name)
        {
            ConstructorInfo constructor = SMESimpleTypes.GetSMESimpleTypeFromXSDType(type.Name);
            if (constructor == null)
            {
                return null;
            }

            ISMEProperty property = (ISMEProperty)constructor.Invoke(null);
            property.Name = name.Name;
            property.Namespace = name.Namespace;

            return property;
        }

        /// <summary>
        /// Searches the schemas of the name's namespace in turn and takes the first global type,
        /// element, attribute or attribute group with that name. Elements and attributes are
        /// reduced to their types: an inline type first, otherwise a recursive lookup of the named
        /// type. An attribute typed by an XSD built-in is returned as the attribute, since its type
        /// has no declaration to look up. Returns null for an invalid name, a null schema set, or
        /// no match.
        /// </summary>
        private XmlSchemaObject GetSchemaObject(XmlQualifiedName name, XmlSchemaSet schemaSet)
        {
            XmlSchemaObject xmlObject = null;
            if (TypeInfoHelper.IsValidQualifiedName(name))
            {
                if (schemaSet != null)
                {
                    foreach (XmlSchema schema in GetSchemas(name, schemaSet))
                    {
                        if (xmlObject == null)
                        {
                            xmlObject = schema.SchemaTypes[name];
                        }

                        if (xmlObject == null)
                        {
                            xmlObject = schema.Elements[name];
                        }

                        if (xmlObject == null)
                        {
                            xmlObject = schema.Attributes[name];
                        }

                        if (xmlObject == null)
                        {
                            xmlObject = schema.AttributeGroups[name];
                        }

                        // Whenever the match is an element, its unhandled attributes are loaded
                        // onto this instance, whichever caller asked for the lookup.
                        XmlSchemaElement schemaElement = xmlObject as XmlSchemaElement;
                        if (schemaElement != null)
                        {
                            if (schemaElement.UnhandledAttributes != null)
                            {
                                foreach (XmlAttribute unhandledAttribute in schemaElement.UnhandledAttributes)
                                {
                                    LoadUnhandledAttribute(unhandledAttribute);
                                }
                            }

                            // The inline anonymous type comes first; otherwise the recursion on
                            // the named type gives null for an element that has neither.
                            xmlObject = schemaElement.SchemaType;

                            if (xmlObject == null)
                            {
                                xmlObject = GetSchemaObject(schemaElement.SchemaTypeName, schemaSet);
                            }
                        }

                        XmlSchemaAttribute schemaAttribute = xmlObject as XmlSchemaAttribute;
                        if (schemaAttribute != null)
                        {
                            xmlObject = schemaAttribute.SchemaType;
                            if (xmlObject == null)
                            {
                                if (schemaAttribute.SchemaTypeName.Namespace == XmlSchema.Namespace)
                                {
                                    xmlObject = schemaAttribute;
                                }
                                else
                                {
                                    xmlObject = GetSchemaObject(schemaAttribute.SchemaTypeName, schemaSet);
                                }
                            }
                        }

                        // An element or attribute whose type did not resolve leaves null here, so
                        // the next schema of the namespace is tried.
                        if (xmlObject != null)
                        {
                            break;
                        }
                    }
                }
            }

            return xmlObject;
        }

        /// <summary>
        /// Copies the schemas registered for the name's namespace into an array. Load and
        /// BeginLoadComplexType reach it only after a complex type was found in schemaSet, and
        /// GetSchemaObject checks for a null set first.
        /// </summary>
        private XmlSchema[] GetSchemas(XmlQualifiedName name, XmlSchemaSet schemaSet)
        {
            List<XmlSchema> oSchemas = new List<XmlSchema>();
            foreach (XmlSchema schema in schemaSet.Schemas(name.Namespace))
            {
                oSchemas.Add(schema);
            }

            return oSchemas.ToArray();
        }
        #endregion Construct Metadata

        /// <summary>
        /// Takes the first XmlGroupDerivedAttribute among the XmlPropertyGroupAttribute attributes
        /// declared on the type itself, not inherited ones. It points that attribute at this
        /// metadata and the type, modifying the attribute object, and keeps it as PropertyGrouping.
        /// With no match, the grouping keeps its previous value.
        /// </summary>
        private void FindGroupDerivedAttributes(Type type)
        {
            if (type != null)
            {
                foreach (XmlPropertyGroupAttribute attribute in type.GetCustomAttributes(typeof(XmlPropertyGroupAttribute), false))
                {
                    XmlGroupDerivedAttribute groupDerived = attribute as XmlGroupDerivedAttribute;
                    if (groupDerived != null)
                    {
                        groupDerived.Metadata = this;
                        groupDerived.BaseType = type;
                        _oPropertyGrouping = groupDerived;
                        break;
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the resource information.
        /// </summary>
        /// <value>The resource information.</value>
        public ISMEResource ResourceInformation
        {
            get { return _oResourceInfo; }
            internal set { _oResourceInfo = value; }
        }

        /// <summary>
        /// Gets or sets the Xml Namespace Manager.
        /// </summary>
        public XmlNamespaceManager Namespaces
        {
            get { return _oNamespaces; }
            set { _oNamespaces = value; }
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public ISMEProperty[] Properties
        {
            // Returns a new array on every call, in load order, which the generated validator's
            // indexes rely on. It fails while the list is still null, i.e. before Load completes
            // or before a deferred clone has run.
            get { return _oProperties.ToArray(); }
        }

        /// <summary>
        /// Gets the specified property.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ISMEProperty this[string name]
        {
            // Lookup order: the exact name, ignoring case; then a slash path "a/b" goes into
            // property "a" and asks it for "b", recursing for deeper paths; then the base type is
            // asked with the full name. e.g. "address/city" finds "address", then its "city". If
            // the first segment is found but is not object metadata, the result is null and the
            // base type is not consulted.
            get
            {
                ISMEProperty property;
                if (!_oNameToProperty.TryGetValue(name, out property))
                {
                    int slashIndex = name.IndexOf("/");
                    if (slashIndex != -1)
                    {
                        string subalias = name.Substring(0, slashIndex);
                        if (_oNameToProperty.TryGetValue(subalias, out property))
                        {
                            ISMERuntimeObjectProperty parent = property as ISMERuntimeObjectProperty;
                            if (parent != null)
                            {
                                return parent[name.Substring(slashIndex + 1)];
                            }

                            return null;
                        }
                    }

                    ISMERuntimeObjectProperty baseType = _oBaseType as ISMERuntimeObjectProperty;
                    if (baseType != null)
                    {
                        return baseType[name];
                    }

                    return null;
                }

                return property;
            }
        }

        /// <summary>
        /// Gets the default value for average length.
        /// </summary>
        protected override int GetDefaultAverageLength()
        {
            return 0;
        }

        /// <summary>
        /// Gets or sets the base type.
        /// </summary>
        /// <value>The base type.</value>
        public ISMEProperty BaseType
        {
            get { return _oBaseType; }
            set { _oBaseType = value; }
        }

        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        /// <value>The name of the type.</value>
        public string TypeName
        {
            get { return _strTypeName; }
        }

        /// <summary>
        /// Gets or sets the relationship information.
        /// </summary>
        /// <value>The relationship information.</value>
        public ISMERelationshipProperty RelationshipInformation
        {
            get { return _oRelationshipInformation; }
            set { _oRelationshipInformation = value; }
        }

        /// <summary>
        /// Gets the property grouping.
        /// </summary>
        /// <value>The property grouping.</value>
        public IXmlPropertyGroup PropertyGrouping
        {
            get { return _oPropertyGrouping; }
        }

        #endregion Properties

        #region Schema Impl

        /// <summary>
        /// Gets the Xsd type.
        /// </summary>
        /// <value>The xsd type.</value>
        protected override string GetXSDType()
        {
            // A type name that already ends in --type or --list is returned as is. Otherwise
            // --list is appended for a collection relationship and Suffix in every other case,
            // e.g. "order" gives "order--list" as a collection. With no TypeName, Name plus Suffix
            // is used.
            if (!string.IsNullOrEmpty(TypeName))
            {
                string typeName = TypeName;
                if (!typeName.EndsWith(XmlConstants.SingleSuffix) && !typeName.EndsWith(XmlConstants.ListSuffix))
                {
                    // In case of a member that has RelationshipType == OneToMany
                    if (_oRelationshipInformation == null || !_oRelationshipInformation.IsCollection)
                    {
                        // Also used when there is no relationship info at all.
                        typeName = FormatSingleType(typeName, Suffix);
                    }
                    else
                    {
                        typeName = FormatListType(typeName);
                    }
                }
                return typeName;
            }
            return FormatSingleType(this.Name, this.Suffix);
        }

        /// <summary>
        /// Called when [get schema].
        /// </summary>
        /// <param name="relatedTypes">The related types.</param>
        /// <returns></returns>
        protected override string OnGetSchema(IDictionary<string, string> relatedTypes)
        {
            // Writes one element declaration for this member. Its name has the suffix removed, and
            // its type is prefixed with the prefix mapped to Namespace, or left bare when there is
            // none. e.g. Name "lines", TypeName "line" as a collection and prefix "tns" give
            // name="lines" type="tns:line--list". Relationship and resource schema attributes
            // follow.
            string prefix = Namespaces.LookupPrefix(Namespace);
            string xsdType = GetXSDType();
            string qualifiedName = FormatWithPrefix(prefix, xsdType);

            // A leading space separates these attributes from type="..." only when there are any.
            string attributes = SMERelationshipPropertyAttribute.GetSchemaAttributes(_oRelationshipInformation, _oResourceInfo);
            if (attributes.Length > 0)
            {
                attributes = " " + attributes;
            }

            string schema = string.Format("<{0} {1}=\"{2}\" {3}=\"{4}\"{5}/>",
                TypeInfoHelper.FormatXS(XmlConstants.Element),
                XmlConstants.Name,
                NormaliseName(Name),
                XmlConstants.Type,
                qualifiedName,
                attributes
                );

            // The type definition is keyed by the suffix-free type name of the source when this is
            // a copy. That way every member copied from one type shares a single entry in
            // relatedTypes.
            OnGetRelatedSchemaTypes(NormaliseName(_oSource == null ? TypeName : _oSource.TypeName), relatedTypes);

            return schema;
        }

        /// <summary>
        /// Strips one trailing --list or --type, but not --enum: "line--list" gives "line", and
        /// "line" stays "line". A null name throws.
        /// </summary>
        internal static string NormaliseName(string name)
        {
            if (name.EndsWith(XmlConstants.ListSuffix))
            {
                name = name.Substring(0, name.Length - XmlConstants.ListSuffix.Length);
            }
            else if (name.EndsWith(XmlConstants.SingleSuffix))
            {
                name = name.Substring(0, name.Length - XmlConstants.SingleSuffix.Length);
            }

            return name;
        }

        /// <summary>
        /// Element name for the type-level declaration. A copy uses its source's name instead of
        /// its own member name when the source's base type lies outside the framework namespaces
        /// and either the source is not itself a copy or its name differs from its base type's
        /// name. The result has its suffix removed.
        /// </summary>
        private string GetElementName()
        {
            string name = this.Name;
            if (_oSource != null)
            {
                string sourceName = _oSource.Name;
                if (_oSource.BaseType != null && !Sage.Common.Syndication.Common.IsFrameworkNamespace(_oSource.BaseType.Namespace))
                {
                    if (_oSource._oSource == null || _oSource.Name != _oSource.BaseType.Name)
                    {
                        name = sourceName;
                    }
                }
            }

            return NormaliseName(name);
        }

        /// <summary>
        /// Called when [get related schema types].
        /// </summary>
        /// <param name="xsdType">Type of the XSD.</param>
        /// <param name="relatedTypes">The related types.</param>
        protected override void OnGetRelatedSchemaTypes(string xsdType, IDictionary<string, string> relatedTypes)
        {
            // relatedTypes serves both as the output and as a visited set. A type already present
            // returns at once, so the same type is written only once.
            if (relatedTypes.ContainsKey(xsdType))
            {
                return;
            }

            // The empty placeholder is stored before any nested property is written, so a type
            // reached again through its own properties, directly or through a cycle, stops here
            // instead of recursing without end. The real markup replaces the placeholder at the
            // end.
            relatedTypes[xsdType] = string.Empty;

            // Get attributes
            string attributes;
            if (_oResourceInfo != null)
            {
                attributes = SMEResourceAttribute.GetSchemaAttributes(_oResourceInfo);
                if (attributes.Length > 0)
                {
                    attributes = " " + attributes;
                }
            }
            else
            {
                attributes = string.Empty;
            }

            string prefix = Namespaces.LookupPrefix(Namespace);
            StringBuilder xsd = new StringBuilder();
            // Both names are built from xsdType, which OnGetSchema already passed through
            // NormaliseName: typeName with Suffix, listTypeName always with --list.
            string typeName = FormatSingleType(xsdType, Suffix);
            string listTypeName = FormatListType(xsdType);
            string qualifiedTypeName = FormatWithPrefix(prefix, typeName);
            string elementName = GetElementName();

            xsd.AppendFormat("<{0} {1}=\"{2}\" {3}=\"{4}\"{5}/>",
                TypeInfoHelper.FormatXS(XmlConstants.Element), XmlConstants.Name, elementName, XmlConstants.Type, qualifiedTypeName, attributes
            );

            // The list type wraps the single type, e.g. xsdType "line" gives complexType
            // "line--list" containing a sequence of 0 to unbounded elements named Name and typed
            // with the prefixed single type name.
            if (_oRelationshipInformation != null && _oRelationshipInformation.IsCollection)
            {
                xsd.AppendFormat("<{0} {1}=\"{2}\">", TypeInfoHelper.FormatXS(XmlConstants.ComplexType), XmlConstants.Name, listTypeName);
                xsd.AppendFormat("<{0}>", TypeInfoHelper.FormatXS(XmlConstants.Sequence));
                xsd.AppendFormat("<{0} {1}=\"{2}\" {3}=\"{4}\" {5}=\"{6}\" {7}=\"{8}\"/>",
                    TypeInfoHelper.FormatXS(XmlConstants.Element), XmlConstants.MinOccurs, 0, XmlConstants.MaxOccurs, XmlConstants.Unbounded,
                    XmlConstants.Name, Name, XmlConstants.Type, qualifiedTypeName);
                xsd.AppendFormat("</{0}>", TypeInfoHelper.FormatXS(XmlConstants.Sequence));
                xsd.AppendFormat("</{0}>", TypeInfoHelper.FormatXS(XmlConstants.ComplexType));
            }

            // The single type uses an all compositor. Each property writes its own element and may
            // add its related types to the same dictionary.
            xsd.AppendFormat("<{0} {1}=\"{2}\">", TypeInfoHelper.FormatXS(XmlConstants.ComplexType), XmlConstants.Name, typeName);
            xsd.AppendFormat("<{0}>", TypeInfoHelper.FormatXS(XmlConstants.All));
            // Properties of every metadata object in the chain GetMetadataChain returns for this
            // instance are flattened into this one all group. Properties in framework namespaces
            // are left out.
            foreach (ISMERuntimeObjectProperty type in MetadataManager.GetMetadataChain(null, this))
            {
                foreach (ISMEProperty property in type.Properties)
                {
                    if (!Sage.Common.Syndication.Common.IsFrameworkNamespace(property.Namespace))
                    {
                        xsd.Append(property.GetSchema(relatedTypes));
                    }
                }
            }

            xsd.AppendFormat("</{0}>", TypeInfoHelper.FormatXS(XmlConstants.All));
            xsd.AppendFormat("</{0}>", TypeInfoHelper.FormatXS(XmlConstants.ComplexType));

            // Replaces the placeholder with the finished markup.
            relatedTypes[xsdType] = xsd.ToString();
        }

        /// <summary>
        /// e.g. ("tns", "line--type") gives "tns:line--type"; a null or empty prefix gives the bare
        /// name.
        /// </summary>
        private string FormatWithPrefix(string prefix, string name)
        {
            if (!string.IsNullOrEmpty(prefix))
            {
                return prefix + ":" + name;
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has facets.
        /// </summary>
        /// <value><c>true</c> if this instance has facets; otherwise, <c>false</c>.</value>
        protected override bool HasFacets
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Called when [load attribute].
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        protected override void OnLoadUnhandledAttribute(XmlAttribute attribute)
        {
            // The base class handles the attribute first, then the same attribute goes to the
            // resource info, so one schema attribute can set both property-level and
            // resource-level metadata. While no resource info exists, only the base class sees it.
            base.OnLoadUnhandledAttribute(attribute);
            if (_oResourceInfo != null)
            {
                _oResourceInfo.LoadUnhandledAttribute(attribute);
            }
        }

        /// <summary>
        /// Called when [validate].
        /// </summary>
        /// <param name="value">The value.</param>
        protected override void OnValidate(object value)
        {
            // Base checks run first with the value's runtime type, or null for a null value. Then
            // each item, or the value itself when it is not an ICollection, is checked by the
            // generated validator, which calls Validate on every valid member's metadata with that
            // member's value.
            base.OnValidate(value, value == null ? null : value.GetType());

            if (value != null)
            {
                // The metadata of a collection describes its items, as BuildRelationshipMetadata builds it,
                // so each item is validated.
                IEnumerable items = value as ICollection;
                foreach (object item in items ?? new object[] { value })
                {
                    if (item != null)
                    {
                        // Generated from the first non-null item's runtime type and kept for all
                        // later calls on this metadata.
                        if (_oValidator == null)
                        {
                            _oValidator = TypeValidator.CreateInstance(item.GetType(), this);
                        }
                        _oValidator.Validate(item, this);
                    }
                }
            }

            // Count checks apply only to collection relationships, and MinOccurs and MaxOccurs
            // both zero skip them entirely. e.g. with MinOccurs 1 and MaxOccurs 3, a 4-item list
            // reports maxOccurs, and a null value reports minOccurs.
            if (_oRelationshipInformation != null && _oRelationshipInformation.IsCollection)
            {
                if (_oRelationshipInformation.MinOccurs != 0 || _oRelationshipInformation.MaxOccurs > 0)
                {
                    if (value == null && _oRelationshipInformation.MinOccurs > 0)
                    {
                        ThrowValidationFailed(XmlConstants.MinOccurs);
                    }

                    // Counts come from an IList, or from the List of an IContainedList; other
                    // values are not counted.
                    IList list = value as IList;
                    if (list == null)
                    {
                        IContainedList oContained = value as IContainedList;
                        if (oContained != null)
                        {
                            list = oContained.List;
                        }
                    }
                    if (list != null)
                    {
                        if (list.Count < _oRelationshipInformation.MinOccurs)
                        {
                            ThrowValidationFailed(XmlConstants.MinOccurs);
                        }

                        // MaxOccurs 0 means no upper limit here.
                        if (_oRelationshipInformation.MaxOccurs != 0 && list.Count > _oRelationshipInformation.MaxOccurs)
                        {
                            ThrowValidationFailed(XmlConstants.MaxOccurs);
                        }
                    }
                }
            }
        }

        internal bool IsLoading
        {
            get { return _bLoading; }
        }

        /// <summary>
        /// Defines an object that will compile the validation methods for all properties that contain metadata unknown at run-time compilation.
        /// </summary>
        internal static class TypeValidator
        {
            /// <summary>
            /// Handles to the interface members the generated IL calls, resolved once in the static
            /// constructor.
            /// </summary>
            private static MethodInfo _oISMERuntimeObjectProperty_BaseType;
            private static MethodInfo _oISMERuntimeObjectProperty_Properties;
            private static MethodInfo _oISMEProperty_Validate;

            static TypeValidator()
            {
                BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;

                Type oRuntimePropertyType = typeof(ISMERuntimeObjectProperty);
                // GetProperty and GetMethod on an interface type search only that interface's own
                // members. BaseType, Properties and Validate must therefore be declared directly
                // on these interfaces.
                _oISMERuntimeObjectProperty_BaseType = oRuntimePropertyType.GetProperty("BaseType").GetGetMethod();
                _oISMERuntimeObjectProperty_Properties = oRuntimePropertyType.GetProperty("Properties").GetGetMethod();

                Type oPropertyType = typeof(ISMEProperty);
                _oISMEProperty_Validate = oPropertyType.GetMethod("Validate", flags);
            }

            /// <summary>
            /// Creates an instance of the <see cref="ITypeValidator"/>.
            /// </summary>
            public static ITypeValidator CreateInstance(Type type, ISMERuntimeObjectProperty metaData)
            {
                // Emits a class implementing ITypeValidator. Its Validate(instance, metaData)
                // reads metaData.Properties once, then for each valid holder i loads element i,
                // reads the matching property from instance, boxes value types and calls
                // ISMEProperty.Validate. It then validates the instance against a base type
                // outside the framework namespaces. Index i is a constant in the IL, so the
                // Properties order at call time must match the TypeHolder built here.
                ModuleBuilder oModuleBuilder = DynamicHelper.GetModuleBuilder(null);
                // A name with a new GUID keeps each generated type unique within the module, since
                // one type is emitted per validator.
                TypeBuilder oTypeBuilder = oModuleBuilder.DefineType(
                    "TypeValidator" + Guid.NewGuid().ToString("N"),
                    TypeAttributes.NotPublic
                );

                oTypeBuilder.AddInterfaceImplementation(typeof(ITypeValidator));

                // Define empty public constructor
                oTypeBuilder.DefineDefaultConstructor(MethodAttributes.Public);

                // Define Validate method
                Type[] argTypes = new Type[] { typeof(object), typeof(ISMERuntimeObjectProperty) };
                string[] argNames = new string[] { "instance", "metaData" };

                // Public virtual with the interface's signature, so the runtime maps it to
                // ITypeValidator.Validate by name and signature.
                MethodBuilder oMethodBuilder = oTypeBuilder.DefineMethod(
                    "Validate",
                    MethodAttributes.Public | MethodAttributes.Virtual,
                     typeof(void), argTypes
                );

                // Argument 0 is the validator itself; 1 is instance and 2 is metaData.
                IILGenerator generator = ILGeneratorFactory.GetIILGenerator(oMethodBuilder, argTypes, argNames);
                LocalBuilder locMetadata = generator.DeclareLocal(typeof(ISMEProperty[]));
                generator.AddComment(
                    "This method validate an object according to its Metadata " + type.ToString()
                );

                // Load Properties
                generator.Emit(OpCodes.Ldarg_2);
                // Properties returns a new array, so it is read once into the local and indexed
                // below.
                generator.Emit(OpCodes.Callvirt, _oISMERuntimeObjectProperty_Properties);
                generator.Emit(OpCodes.Stloc, locMetadata);

                // Load Typed Instance
                TypeHolder typeHolder = MetadataManager.GetType(type, type, metaData);

                // Runs over the metadata's property count and takes the holder at the same index.
                // Only holders marked valid emit code.
                for (int i = 0; i < metaData.Properties.Length; i++)
                {
                    PropertyHolder holder = typeHolder[i];

                    if (holder.IsValid)
                    {
                        generator.AddComment(
                            string.Format("Validate the {0}.{1} property", metaData.Name, holder.Name)
                        );
                        generator.Emit(OpCodes.Ldloc, locMetadata); // metadata properties
                        generator.Emit(OpCodes.Ldc_I4, i); //property index
                        generator.Emit(OpCodes.Ldelem_Ref);
                        generator.Emit(OpCodes.Castclass, typeof(ISMEProperty));

                        // Load Value
                        generator.Emit(OpCodes.Ldarg_1); // instance
                        // The stack before the call holds the member's metadata, then its value
                        // read from the instance.
                        holder.EmitGetValue(generator); // instance property get
                        if (holder.PropertyType.IsValueType)
                        {
                            // Validate takes object, so value-type results are boxed; reference
                            // types pass through as they are.
                            generator.Emit(OpCodes.Box, holder.PropertyType); // Box the value if its a value type
                        }

                        generator.Emit(OpCodes.Callvirt, _oISMEProperty_Validate);
                    }
                }

                ISMERuntimeObjectProperty oBaseType = metaData.BaseType as ISMERuntimeObjectProperty;
                // Base-type members are not in this metadata's list, so the whole instance is
                // passed to Validate on the base metadata, which is read from metaData when the
                // validator runs.
                if (oBaseType != null && !Sage.Common.Syndication.Common.IsFrameworkNamespace(oBaseType.Namespace))
                {
                    // call Validate on base
                    generator.Emit(OpCodes.Ldarg_2);
                    generator.Emit(OpCodes.Callvirt, _oISMERuntimeObjectProperty_BaseType);
                    generator.Emit(OpCodes.Castclass, typeof(ISMEProperty));
                    generator.Emit(OpCodes.Ldarg_1);
                    generator.Emit(OpCodes.Callvirt, _oISMEProperty_Validate);
                }

                generator.Emit(OpCodes.Ret);

                // CreateType completes the type, and one instance is built through the public
                // default constructor.
                return (ITypeValidator)Activator.CreateInstance(oTypeBuilder.CreateType());
            }
        }

        #endregion Schema Impl

        internal delegate void LoadedEventDelegate(ISMERuntimeObjectProperty metadata);

        /// <summary>
        /// Raised by OnLoaded at the end of each Load. Copies created while the source was loading
        /// subscribe to it in the copy constructor.
        /// </summary>
        internal event LoadedEventDelegate Loaded;

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        protected void OnLoaded()
        {
            // Cleared before raising, so handlers that copy this instance see it as loaded and
            // clone at once.
            _bLoading = false;

            if (Loaded != null)
            {
                Loaded(this);
            }
        }

        /// <summary>
        /// Unsubscribes first, so the clone runs only once even if the source loads again. A new
        /// delegate for the same target and method equals the one added, so -= removes it.
        /// </summary>
        void Clone_Loaded(ISMERuntimeObjectProperty metadata)
        {
            SMERuntimeObjectProperty property = (SMERuntimeObjectProperty)metadata;
            property.Loaded -= new LoadedEventDelegate(Clone_Loaded);
            Clone(metadata);
        }

        /// <summary>
        /// Copies type-level state from the source. Type name, base type and property grouping are
        /// shared by reference, while relationship and resource info become new attribute copies,
        /// so later changes on this copy do not reach the source. The list and map are rebuilt from
        /// source.Properties and reuse the property objects it returns.
        /// </summary>
        private void Clone(ISMERuntimeObjectProperty source)
        {
            _strTypeName = source.TypeName;
            _oBaseType = source.BaseType;

            // Clone Relationships to ensure that we are not overwriting other instances.
            if (source.RelationshipInformation != null && _oRelationshipInformation == null)
            {
                // Relationship info already set on this copy is kept. e.g.
                // BuildRelationshipMetadata may set it on a copy whose source is still loading,
                // and the later clone leaves it in place.
                _oRelationshipInformation = new SMERelationshipPropertyAttribute(source.RelationshipInformation);
            }

            if (source.ResourceInformation != null)
            {
                // Replaced only when the source has resource info; otherwise this copy keeps its
                // current value.
                _oResourceInfo = new SMEResourceAttribute(source.ResourceInformation);
            }

            _oPropertyGrouping = source.PropertyGrouping;

            _oProperties = new List<ISMEProperty>();
            _oNameToProperty = new Dictionary<string, ISMEProperty>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ISMEProperty property in source.Properties)
            {
                AddProperty(property);
            }


            // Prefixed namespaces in scope are copied into a new manager, and the default
            // namespace is skipped. LookupPrefix then gives null instead of empty for it, which
            // FormatWithPrefix treats the same way.
            _oNamespaces = new XmlNamespaceManager(new NameTable());
            foreach (KeyValuePair<string, string> pair in source.Namespaces.GetNamespacesInScope(XmlNamespaceScope.All))
            {
                if (string.IsNullOrEmpty(pair.Key))
                {
                    continue;
                }

                _oNamespaces.AddNamespace(pair.Key, pair.Value);
            }
        }
    }
}
