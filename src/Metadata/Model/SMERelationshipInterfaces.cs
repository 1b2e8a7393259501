/*
 * Metadata model for syndicated resources and their properties. ISMEResource records which
 * operations, paging and ETag support a resource has, plus its path, names, batching mode and
 * role. ISMEProperty carries the settings common to every property, and the typed sub-interfaces
 * add length, decimal places and bounds in the property's own numeric or date type.
 * ISMERuntimeObjectProperty ties together an object's property list, resource and relationship
 * details, namespaces, base type and grouping. IXmlPropertyGroup lets grouped properties be
 * written and read under a shared nested element.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace Sage.Common.Metadata.Model
{
  /// <summary>
  /// Definition of a resource.
  /// </summary>
  public interface ISMEResource
  {
    /// <summary>
    /// Indicate support for search.
    /// </summary>
    bool CanGet{ get; set; }
    
    /// <summary>
    /// Indicate support for new resources.
    /// </summary>
    bool CanPost{ get; set; }
    
    /// <summary>
    /// Indicate support for update to the resource.
    /// </summary>
    bool CanPut{ get; set; }

    /// <summary>
    /// Indicate support for deleting the resource.
    /// </summary>
    bool CanDelete{ get; set; }

    /// <summary>
    /// Indicate support for search.
    /// </summary>
    bool CanSearch{ get; set; }
    
    /// <summary>
    /// The canonical application path to the resource.
    /// </summary>
    string Path{ get; set; }
    
    /// <summary>
    /// The preferred pluralisation of the resource.
    /// </summary>
    string PluralName{ get; set; }
    
    /// <summary>
    /// The preferred label of the resource.
    /// </summary>
    string Label{ get; set; }

    /// <summary>
    /// Indicate support for previous paging.
    /// </summary>
    bool CanPagePrevious { get; set; }
    
    /// <summary>
    /// Indicate support for next paging.
    /// </summary>
    bool CanPageNext { get; set; }

    /// <summary>
    /// Indicate support for index paging.
    /// </summary>
    bool CanPageIndex { get; set; }

    /// <summary>
    /// Indicate support for etags.
    /// </summary>
    bool SupportsETag { get; set; }

    /// <summary>
    /// A resource or primary entity typically has a UUID, but the entity may also be used as a builder class instead of a resource, or
    /// mulitple inheritance may exist within resource types, e.g. a resource building block template.
    /// </summary>
    bool HasUuid { get; set; }

    /// <summary>
    /// SyncOrAsync is Sync (1) OR Async (2), which is 3. To ask whether synchronous calls are
    /// allowed, test (BatchingMode &amp; SyncModesType.Sync) != 0, which holds for both Sync and
    /// SyncOrAsync; an equality test against Sync would miss 3. None (0) is also the enum's default
    /// value.
    /// </summary>
    SyncModesType BatchingMode { get; set; }

    /// <summary>
    /// RoleType's default value is resourceKind (0), so a resource whose Role is never set reads as
    /// resourceKind, not serviceOperation.
    /// </summary>
    RoleType Role { get; set; }

    /// <summary>
    /// Same hook as ISMEProperty.LoadUnhandledAttribute, but at resource level; it takes a single
    /// attribute, so several attributes need several calls.
    /// </summary>
    void LoadUnhandledAttribute(XmlAttribute attribute);
  }

  /// <summary>
  /// Definition of a meta data mechanism for an object attribute or element instance.
  /// </summary>
  public interface ISMEProperty
  {
    /// <summary>
    /// This elements visibility label.
    /// </summary>
    string Label
    {
      // Text shown to users, as opposed to Name, which is the XML element or attribute name used
      // together with Namespace.
      get;
      set;
    }
    
    /// <summary>
    /// Input default.
    /// </summary>
    object Default
    {
      // Typed as object, so nothing in this contract ties the default's runtime type to DataType
      // or keeps it within the Minimum and Maximum of a typed sub-interface.
      get;
      set;
    }

    /// <summary>
    /// Is element nillable.
    /// </summary>
    bool Nillable
    {
      // Separate from IsMandatory, so a property may be both mandatory and nillable: it must
      // appear but may carry a nil value.
      get;
      set;
    }

    /// <summary>
    /// Input pattern
    /// </summary>
    string Pattern
    {
      // SMEPostCodePropertyAttribute assigns its DefaultPattern here in every constructor, so
      // postcode properties start with that regular expression unless Pattern is set again later.
      get;
      set;
    }
    
    /// <summary>
    /// Average number of units used.
    /// </summary>
    int AverageLength
    {
      // A size hint, distinct from hard limits such as ISMEStringProperty.MaximumLength or
      // ISMEArrayProperty.MaximumLength on the typed sub-interfaces.
      get;
      set;
    }

    /// <summary>
    /// Whether this is an attribute.
    /// </summary>
    bool IsAttribute
    {
      // Together with Name and Namespace, this fixes where the value appears: as an attribute on
      // the owning element or as a child element of it.
      get;
      set;
    }

    /// <summary>
    /// Element name
    /// </summary>
    string Name
    {
      get;
      set;
    }

    /// <summary>
    /// Namespace for the element.
    /// </summary>
    string Namespace
    {
      // Together with Name this forms the qualified XML name; ISMERuntimeObjectProperty.Namespaces
      // holds the prefix mappings for the object as a whole.
      get;
      set;
    }

    /// <summary>
    /// Type of element.
    /// 
    /// This type describes the parsing and formatting rules for the element value.
    /// </summary>
    string DataType
    {
      // A string, not a System.Type, so it names formatting and parsing rules rather than binding
      // to a CLR type. A mismatch with the property's actual CLR type is not caught by this
      // contract.
      get;
      set;
    }

    /// <summary>
    /// Sorting permitted on element.
    /// </summary>
    bool CanSort
    {
      // CanSort, CanFilter and CanGroup are independent, so any combination is allowed, including
      // grouping without sorting.
      get;
      set;
    }

    /// <summary>
    /// Filtering permitted on element.
    /// </summary>
    bool CanFilter
    {
      get;
      set;
    }

    /// <summary>
    /// Grouping permitted on element.
    /// </summary>
    bool CanGroup
    {
      get;
      set;
    }

    /// <summary>
    /// Grouping header.
    /// </summary>
    string GroupName
    {
      // A plain string header set separately from CanGroup, so a name may be present while
      // grouping is off.
      get;
      set;
    }

    /// <summary>
    /// Ordinal order of element.
    /// </summary>
    int Precedence
    {
      // Only a number is given; this contract does not say how properties with equal Precedence
      // are ordered relative to each other.
      get;
      set;
    }

    /// <summary>
    /// Is the element mandatory.
    /// </summary>
    bool IsMandatory
    {
      get;
      set;
    }

    /// <summary>
    /// Is the element part of the unique set.
    /// </summary>
    bool IsUniqueKey
    {
      // IsUniqueKey and IsGlobalId are separate flags, so a property can belong to the unique set
      // without being a global identifier, or be both.
      get;
      set;
    }

    /// <summary>
    /// Is the element one of the global identifiers? Is used for read APIs as the value must always be returned. 
    /// For example, previously known as an ID attribute. Can be more than one per project or other collection types,
    /// i.e. a compound primary key.
    /// </summary>
    bool IsGlobalId
    {
      get;
      set;
    }

    /// <summary>
    /// Is the element subject to localization? Is used to describe the translatable properties in an object.
    /// </summary>
    bool IsLocalized
    {
      // Only marks a property as translatable; which culture's text is read or written is not part
      // of this contract.
      get;
      set;
    }

    /// <summary>
    /// Is the element one of the display identifiers? Is used for display when not formally nominted as the Descriptor.
    /// </summary>
    bool IsIdentifier
    {
      // IsIdentifier and IsDescriptor are separate flags; a property may be marked as either, both
      // or neither.
      get;
      set;
    }

    /// <summary>
    /// Is the element one of the display descriptors? Indicates the preferred and optimal field for displaying the object instance.
    /// </summary>
    bool IsDescriptor
    {
      get;
      set;
    }

    /// <summary>
    /// Is the attribute able to be edited.
    /// </summary>
    bool IsReadOnly
    {
      // Metadata only: marking a property read-only here does not remove the setter of the CLR
      // property it describes.
      get;
      set;
    }

    /// <summary>
    /// Used for searching and filtering on an custom entity that may have been derived or extended in some
    /// manor. The MetaData should be able to permit base class lookups to determine whether an instance of an
    /// entity can support the metadata property.
    /// </summary>
    string CopiedFrom
    {
      // A string reference rather than a typed link, so renaming the source it names leaves this
      // value unchanged and out of step.
      get;
      set;
    }

    /// <summary>
    /// Notes a property xml serialization specifically as unsupported [yet].
    /// 
    /// There are properties that can exist on a data structure that we will not permit access to nor utilisation
    /// from.  
    /// </summary>
    bool Unsupported
    {
      get;
      set;
    }

    /// <summary>
    /// Used as a central discovery point of how data should be formatted
    /// when presenting on the UI.  A way to handle a binary footprint differently
    /// from its display and input masks.
    /// </summary>
    string FormatMask
    {
      // For output that does not change with the user's locale, pass CultureInfo.InvariantCulture
      // to the two-argument Format rather than relying on the thread culture of the
      // single-argument form.
      get;
      set;
    }

    /// <summary>
    /// Format an instance of a value for visual display.
    /// </summary>
    /// <param name="value">value to convert through, unboxed from object.</param>
    /// <returns>string value.</returns>
    /// <remarks>
    /// Use formatting and culture on the active thread.
    /// </remarks>
    string Format(object value);

    /// <summary>
    /// Format an instance of a value for visual display.
    /// </summary>
    /// <param name="value">value to convert through, unboxed from object.</param>
    string Format(object value, IFormatProvider formatProvider);

    /// <summary>
    /// Load a constraint from the facet.
    /// </summary>
    /// <param name="facet">The facet to parse in.</param>
    void LoadFacet(System.Xml.Schema.XmlSchemaFacet facet);

    /// <summary>
    /// Load an unhandled XML attribute.
    /// </summary>
    /// <param name="attribute">The attribute to load.</param>
    void LoadUnhandledAttribute(System.Xml.XmlAttribute attribute);

    /// <summary>
    /// Get an XML Schema associated with the type of property.
    /// </summary>
    /// <param name="relatedTypes">The dictionary to update related properties in.</param>
    string GetSchema(IDictionary<string, string> relatedTypes);

    /// <summary>
    /// Validate a value for the property. 
    /// </summary>
    void Validate(object value);
  }

  /// <summary>
  /// Formated types.
  /// </summary>
  public interface ISMEArrayProperty : ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int MaximumLength { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMEDateTimeProperty : ISMEProperty
  {
    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    DateTime Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    DateTime Maximum { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMEDecimalProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// The count of decimal places that should be rendered for the property, subject to supported polices for precision etc.
    /// </summary>
    int DecimalPlaces { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    decimal Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    decimal Maximum { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMEDoubleProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }
    
    /// <summary>
    /// The count of decimal places that should be rendered for the property, subject to supported polices for precision etc.
    /// </summary>
    int DecimalPlaces { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    double Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    double Maximum { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMEFloatProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// The count of decimal places that should be rendered for the property, subject to supported polices for precision etc.
    /// </summary>
    int DecimalPlaces { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    float Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    float Maximum { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMEIntegerProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    int Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    int Maximum { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMELongProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    long Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    long Maximum { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMEShortProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    short Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    short Maximum { get; set; }
  }

  /// <summary>
  /// MetaData for a string.
  /// </summary>
  public interface ISMEStringProperty: ISMEProperty
  {
    /// <summary>
    /// Smallest unit required.
    /// </summary>
    int MinimumLength { get; set; }

    /// <summary>
    /// How long its permitted to be in bytes.
    /// </summary>
    int MaximumLength { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMEUnsignedIntegerProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    uint Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    uint Maximum { get; set; }
  }

  /// <summary>
  /// Formatted types.
  /// </summary>
  public interface ISMEUnsignedLongProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    ulong Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    ulong Maximum { get; set; }
  }

  /// <summary>
  /// Unsigned short counterpart of ISMEShortProperty: Length plus ushort bounds, so Minimum can be
  /// no lower than 0 and Maximum no higher than 65535.
  /// </summary>
  public interface ISMEUnsignedShortProperty: ISMEProperty
  {
    /// <summary>
    /// How long its permitted to be.
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// Lower acceptable bounds for the property.
    /// </summary>
    ushort Minimum { get; set; }

    /// <summary>
    /// Upper acceptable bounds for the property.
    /// </summary>
    ushort Maximum { get; set; }
  }

  /// <summary>
  /// The comms model type protocol.
  /// </summary>
  public enum RelationshipType
  {
    /// <summary>
    /// Numbering starts at 1, so default(RelationshipType), the value of an unset field, is 0 and
    /// matches none of these names.
    /// </summary>
    Association = 0x0001,
    Parent      = 0x0002,
    Child       = 0x0003,
    Reference   = 0x0004
  }

  /// <summary>
  /// Synchronous and asynchronous endpoint methods that may be available against a resource.
  /// </summary>
  public enum SyncModesType
  {
    /// <summary>
    /// The resource cannot be adddressed in either mode.
    /// </summary>
    None        = 0x0000,

    /// <summary>
    /// Only synchronous operations are available against this resource.
    /// </summary>
    Sync        = 0x0001,

    /// <summary>
    /// Only asynchronous operations are available against this resource.
    /// </summary>
    Async       = 0x0002,

    /// <summary>
    /// Shortcut configuration both types are permitted.
    /// </summary>
    SyncOrAsync = (Sync | Async),
  }

  /// <summary>
  /// Member names are lower-case and appear exactly so in Enum.ToString and Enum.Parse, e.g.
  /// "serviceOperation". Enum.Parse without ignoreCase rejects "ServiceOperation".
  /// </summary>
  public enum RoleType
  {
    resourceKind     = 0,
    serviceOperation = 1
  }

  /// <summary>
  /// MetaData for an object.
  /// </summary>
  public interface ISMERelationshipProperty: ISMEObjectProperty, ISMEProperty
  {
    /// <summary>
    /// The protoocol between the two models.
    /// </summary>
    RelationshipType Relationship { get; set; }

    /// <summary>
    /// Should this relationship be included with the resource by default.
    /// </summary>
    bool IncludeByDefault { get; set; }

    /// <summary>
    /// Can the collection be navigated to, or are their privileges restricted multiples?
    /// </summary>
    bool CanGet { get; set; }

    /// <summary>
    /// Support foe make new and make out.
    /// </summary>
    bool CanPost { get; set; }

    /// <summary>
    /// Can the collection be manipulated, or are their privileges restricted multiples?
    /// </summary>
    bool CanPut { get; set; }

    /// <summary>
    /// Can the collection items be removed, or are their privileges restricted multiples?
    /// </summary>
    bool CanDelete { get; set; }

    /// <summary>
    /// Indicate support for previous in lists.
    /// </summary>
    bool CanPagePrevious { get; set; }

    /// <summary>
    /// Indicate support for next in lists.
    /// </summary>
    bool CanPageNext { get; set; }

    /// <summary>
    /// Indicate support for index in lists.
    /// </summary>
    bool CanPageIndex { get; set; }

    /// <summary>
    /// Single member or collection of members.
    /// </summary>
    bool IsCollection { get; set; }

    /// <summary>
    /// Minimum expected.
    /// </summary>
    int MinOccurs { get; set; }

    /// <summary>
    /// Maximum expected.
    /// </summary>
    int MaxOccurs { get; set; }
  }

  /// <summary>
  /// MetaData for an object.
  /// </summary>
  public interface ISMERuntimeObjectProperty: ISMEObjectProperty, ISMEProperty
  {
    /// <summary>
    /// Resource information, if structure is a resource, otherwise its a subset or container information.
    /// </summary>
    ISMEResource ResourceInformation { get; }
    
    /// <summary>
    /// List of properties within the object.
    /// </summary>
    ISMEProperty[] Properties { get; }

    /// <summary>
    /// Get a property by name.
    /// </summary>
    ISMEProperty this[string name]{ get; }

    /// <summary>
    /// The namespaces associated with metadata.
    /// </summary>
    XmlNamespaceManager Namespaces{ get; set; }

    /// <summary>
    /// A resource base class - this is the resource that this resource derives from.
    /// </summary>
    ISMEProperty BaseType { get; set; }

    /// <summary>
    /// The type name for this resource.
    /// </summary>
    string TypeName{ get; }

    /// <summary>
    /// Relationship information, if structure is a relationship, otherwise its a subset or container information.
    /// </summary>
    ISMERelationshipProperty RelationshipInformation { get; }

    /// <summary>
    /// Grouping element with within a resource metadata set. Used for grouping detached attributes like metrics back under a common nested structure.
    /// </summary>
    IXmlPropertyGroup PropertyGrouping { get; }
  }

  /// <summary>
  /// Extensions to the MetaData implementation.
  /// </summary>
  public interface IXmlPropertyGroup
  {
    /// <summary>
    /// Used to validate the list the property exists in a group specified within the metadata.
    /// </summary>
    /// <param name="property">PropertyInfo representing the BindingFlags.DeclaredOnly|BindingFlags.Public|BindingFlag.Instance value of the property.</param>
    /// <returns>true, if in the group.</returns>
    bool IsInGroup(PropertyInfo property);

    /// <summary>
    /// Write the start grouped object.
    /// </summary>
    /// <param name="writer">The XmlWriter to write into.</param>
    /// <param name="metaData">The metadata to use for interloping the wrapped object.</param>
    void WriteStartGroup(XmlWriter writer, ISMERuntimeObjectProperty metaData);

    /// <summary>
    /// Overloaded: this form takes the raw XmlWriter and the object's metadata. The next takes an
    /// ObjectXmlWriter and the PropertyInfo of one detached property, the same kind of PropertyInfo
    /// that IsInGroup accepts.
    /// </summary>
    void PostWriteStartGroup(XmlWriter writer, ISMERuntimeObjectProperty metaData);

    void PostWriteStartGroup(ObjectXmlWriter writer, PropertyInfo detachedPropertyPayload);

    /// <summary>
    /// Takes only the writer, so whatever the group needs in order to close must be kept by the
    /// implementing object between the start and end calls.
    /// </summary>
    void WriteEndGroup(XmlWriter writer);

    /// <summary>
    /// Returns the group's element name and reports a count through internalCount, which every
    /// implementation that returns normally must assign, as C# requires of out parameters.
    /// </summary>
    string GetReadGroupName(out int internalCount);
  }

  /// <summary>
  /// Marker interfaces of the property kinds; they add no members.
  /// </summary>
  public interface ISMEObjectProperty : ISMEProperty { }

  public interface ISMEByteProperty : ISMEStringProperty { }

  public interface ISMECityProperty : ISMEStringProperty { }

  public interface ISMECountryProperty : ISMEStringProperty { }

  public interface ISMECountyProperty : ISMEStringProperty { }

  public interface ISMEPostCodeProperty : ISMEStringProperty { }

  public interface ISMEStreetProperty : ISMEStringProperty { }

  public interface ISMEMultiLineStringProperty : ISMEStringProperty { }

  public interface ISMENormalizedStringProperty : ISMEStringProperty { }

  public interface ISMECurrencyProperty : ISMEDecimalProperty { }

  public interface ISMEPercentageProperty : ISMEDecimalProperty { }

  public interface ISMEHexBinaryProperty : ISMEArrayProperty { }

  public interface ISMEEnumProperty : ISMEProperty { }

  public interface ISMEGuidProperty : ISMEProperty { }

  public interface ISMEYNProperty : ISMEProperty { }
}
