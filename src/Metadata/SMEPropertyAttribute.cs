/*
 * Root of every property metadata attribute and of SMERuntimeObjectProperty. It holds the settings
 * every property shares, and each public ISMEProperty method hands over to a protected virtual
 * that subclasses override: formatting, validation, XSD output and loading from schema facets and
 * SME attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;
using Sage.Common.Syndication.Properties;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// The base class of the property metadata attributes; holds the settings every property shares.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public abstract class SMEPropertyAttribute : Attribute, ISMEProperty
    {
        /// <summary>
        /// The namespace of the SME attributes in XML schemas.
        /// </summary>
        internal const string SMENamespace = "http://schemas.sage.com/sdata/sme/2007";

        /// <summary>
        /// The facet reported when a value does not match the format mask.
        /// </summary>
        protected const string FormatMaskName = "formatMask";

        private string _strLabel;
        private object _oDefault;
        private bool _bNillable;
        private string _strPattern;
        private int _iAverageLength = -1;
        private bool _bIsAttribute;
        private string _strName;
        private string _strNamespace;
        private string _strDataType;
        private bool _bCanSort;
        private bool _bCanFilter;
        private bool _bCanGroup;
        private string _strGroupName;
        private int _iPrecedence;
        private bool _bIsMandatory;
        private bool _bIsUniqueKey;
        private bool _bIsGlobalId;
        private bool _bIsLocalized;
        private bool _bIsIdentifier;
        private bool _bIsDescriptor;
        private bool _bIsReadOnly;
        private string _strCopiedFrom;
        private bool _bUnsupported;
        private string _strFormatMask;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SMEPropertyAttribute class.
        /// </summary>
        protected SMEPropertyAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEPropertyAttribute class with a label.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        protected SMEPropertyAttribute(string label)
        {
            _strLabel = label;
        }

        /// <summary>
        /// Initializes a new instance of the SMEPropertyAttribute class with the settings of another property.
        /// </summary>
        /// <param name="source">The property whose settings are copied.</param>
        protected SMEPropertyAttribute(ISMEProperty source)
        {
            _strLabel = source.Label;
            _oDefault = source.Default;
            _bNillable = source.Nillable;
            _strPattern = source.Pattern;
            _iAverageLength = source.AverageLength;
            _bIsAttribute = source.IsAttribute;
            _strName = source.Name;
            _strNamespace = source.Namespace;
            _strDataType = source.DataType;
            _bCanSort = source.CanSort;
            _bCanFilter = source.CanFilter;
            _bCanGroup = source.CanGroup;
            _strGroupName = source.GroupName;
            _iPrecedence = source.Precedence;
            _bIsMandatory = source.IsMandatory;
            _bIsUniqueKey = source.IsUniqueKey;
            _bIsGlobalId = source.IsGlobalId;
            _bIsLocalized = source.IsLocalized;
            _bIsIdentifier = source.IsIdentifier;
            _bIsDescriptor = source.IsDescriptor;
            _bIsReadOnly = source.IsReadOnly;
            _strCopiedFrom = source.CopiedFrom;
            _bUnsupported = source.Unsupported;
            _strFormatMask = source.FormatMask;
        }

        #endregion

        #region ISMEProperty properties

        /// <summary>
        /// Gets or sets the label of the property.
        /// </summary>
        public string Label
        {
            get { return _strLabel; }
            set { _strLabel = value; }
        }

        /// <summary>
        /// Gets or sets the default value of the property.
        /// </summary>
        public object Default
        {
            get { return _oDefault; }
            set { _oDefault = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property may carry a nil value.
        /// </summary>
        public bool Nillable
        {
            get { return _bNillable; }
            set { _bNillable = value; }
        }

        /// <summary>
        /// Gets or sets the regular expression that the whole text of a value must match.
        /// </summary>
        public string Pattern
        {
            get { return _strPattern; }
            set { _strPattern = value; }
        }

        /// <summary>
        /// The value set explicitly, else the default average length of the subclass.
        /// </summary>
        public int AverageLength
        {
            get { return _iAverageLength < 0 ? GetDefaultAverageLength() : _iAverageLength; }
            set { _iAverageLength = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is an XML attribute rather than an element.
        /// </summary>
        public bool IsAttribute
        {
            get { return _bIsAttribute; }
            set { _bIsAttribute = value; }
        }

        /// <summary>
        /// Gets or sets the XML name of the property.
        /// </summary>
        public string Name
        {
            get { return _strName; }
            set { _strName = value; }
        }

        /// <summary>
        /// Gets or sets the XML namespace of the property.
        /// </summary>
        public string Namespace
        {
            get { return _strNamespace; }
            set { _strNamespace = value; }
        }

        /// <summary>
        /// Gets or sets the name of the XSD data type of the property.
        /// </summary>
        public string DataType
        {
            get { return _strDataType; }
            set { _strDataType = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property can be sorted on.
        /// </summary>
        public bool CanSort
        {
            get { return _bCanSort; }
            set { _bCanSort = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property can be filtered on.
        /// </summary>
        public bool CanFilter
        {
            get { return _bCanFilter; }
            set { _bCanFilter = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property can be grouped on.
        /// </summary>
        public bool CanGroup
        {
            get { return _bCanGroup; }
            set { _bCanGroup = value; }
        }

        /// <summary>
        /// Gets or sets the grouping header of the property.
        /// </summary>
        public string GroupName
        {
            get { return _strGroupName; }
            set { _strGroupName = value; }
        }

        /// <summary>
        /// Gets or sets the ordinal order of the property.
        /// </summary>
        public int Precedence
        {
            get { return _iPrecedence; }
            set { _iPrecedence = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is mandatory.
        /// </summary>
        public bool IsMandatory
        {
            get { return _bIsMandatory; }
            set { _bIsMandatory = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is part of the unique key.
        /// </summary>
        public bool IsUniqueKey
        {
            get { return _bIsUniqueKey; }
            set { _bIsUniqueKey = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is one of the global identifiers.
        /// </summary>
        public bool IsGlobalId
        {
            get { return _bIsGlobalId; }
            set { _bIsGlobalId = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is subject to localization.
        /// </summary>
        public bool IsLocalized
        {
            get { return _bIsLocalized; }
            set { _bIsLocalized = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is one of the display identifiers.
        /// </summary>
        public bool IsIdentifier
        {
            get { return _bIsIdentifier; }
            set { _bIsIdentifier = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is one of the display descriptors.
        /// </summary>
        public bool IsDescriptor
        {
            get { return _bIsDescriptor; }
            set { _bIsDescriptor = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _bIsReadOnly; }
            set { _bIsReadOnly = value; }
        }

        /// <summary>
        /// Gets or sets the source that the property was copied from.
        /// </summary>
        public string CopiedFrom
        {
            get { return _strCopiedFrom; }
            set { _strCopiedFrom = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is marked as unsupported.
        /// </summary>
        public bool Unsupported
        {
            get { return _bUnsupported; }
            set { _bUnsupported = value; }
        }

        /// <summary>
        /// Gets or sets the format string that the default formatting passes to IFormattable values.
        /// </summary>
        public string FormatMask
        {
            get { return _strFormatMask; }
            set { _strFormatMask = value; }
        }

        #endregion

        #region ISMEProperty methods

        /// <summary>
        /// Returns the value as text, formatted with the current culture.
        /// </summary>
        public string Format(object value)
        {
            return Format(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A subclass that returns null from OnFormat (the enum attribute) leaves the value to the
        /// default text.
        /// </summary>
        public string Format(object value, IFormatProvider formatProvider)
        {
            return OnFormat(value, formatProvider) ?? FormatValue(value, formatProvider);
        }

        /// <summary>
        /// Checks a value against the settings of the property and throws when a check fails.
        /// </summary>
        public void Validate(object value)
        {
            OnValidate(value);
        }

        /// <summary>
        /// Returns the XSD element of the property and adds the types it uses to relatedTypes.
        /// </summary>
        public string GetSchema(IDictionary<string, string> relatedTypes)
        {
            return OnGetSchema(relatedTypes);
        }

        /// <summary>
        /// Loads a constraint from an XSD facet.
        /// </summary>
        public void LoadFacet(XmlSchemaFacet facet)
        {
            OnLoadFacet(facet);
        }

        /// <summary>
        /// Loads a setting from an XML attribute that the schema loader did not handle itself.
        /// </summary>
        public void LoadUnhandledAttribute(XmlAttribute attribute)
        {
            OnLoadUnhandledAttribute(attribute);
        }

        internal void LoadProperty(PropertyInfo property)
        {
            OnLoadProperty(property);
        }

        #endregion

        #region Overridables

        /// <summary>
        /// Returns the average length used when none has been set.
        /// </summary>
        protected abstract int GetDefaultAverageLength();

        /// <summary>
        /// Returns the value as text; the base gives an empty string for null and formats IFormattable
        /// values with FormatMask.
        /// </summary>
        protected virtual string OnFormat(object value, IFormatProvider formatProvider)
        {
            return FormatValue(value, formatProvider);
        }

        private string FormatValue(object value, IFormatProvider formatProvider)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is IFormattable)
            {
                return ((IFormattable)value).ToString(FormatMask, formatProvider);
            }
            return value.ToString();
        }

        /// <summary>
        /// Validates a value; the base checks the mandatory flag and the pattern, not the type.
        /// </summary>
        protected virtual void OnValidate(object value)
        {
            OnValidate(value, null);
        }

        /// <summary>
        /// Checks the mandatory flag, the expected CLR type (when given) and the pattern.
        /// </summary>
        protected void OnValidate(object value, Type expectedType)
        {
            if (value == null)
            {
                if (IsMandatory && !Nillable)
                {
                    ThrowValidationFailed("isMandatory");
                }
                return;
            }

            if (expectedType != null && !(Nullable.GetUnderlyingType(expectedType) ?? expectedType).IsInstanceOfType(value))
            {
                ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.Type);
            }

            if (!string.IsNullOrEmpty(Pattern) && !Regex.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture), "^(?:" + Pattern + ")$"))
            {
                ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.Pattern);
            }
        }

        /// <summary>
        /// Throws an ArgumentException that names the failed facet and the property.
        /// </summary>
        protected void ThrowValidationFailed(string facetName)
        {
            throw new ArgumentException(string.Format(Resources.ErrorValidationFailed, facetName, Name));
        }

        /// <summary>
        /// Gets a value indicating whether the property has facets and so its own simple type; the
        /// base is true when Pattern is set.
        /// </summary>
        protected virtual bool HasFacets
        {
            get { return !string.IsNullOrEmpty(Pattern); }
        }

        /// <summary>
        /// Gets the suffix added to the property name to name its own simple type; "--type" in the base.
        /// </summary>
        protected virtual string Suffix
        {
            get { return SMERuntimeObjectProperty.XmlConstants.SingleSuffix; }
        }

        /// <summary>
        /// The XSD type of the property: its own simple type when it has facets, else its data type,
        /// anyType when that is not set.
        /// </summary>
        protected virtual string GetXSDType()
        {
            return HasFacets ? SMERuntimeObjectProperty.FormatSingleType(Name, Suffix) : TypeInfoHelper.FormatXS(DataType ?? "anyType");
        }

        /// <summary>
        /// Returns the XSD type written on the schema element; the base returns GetXSDType().
        /// </summary>
        protected virtual string GetSchemaXSDType(IDictionary<string, string> relatedTypes)
        {
            return GetXSDType();
        }

        /// <summary>
        /// Returns the XSD element of the property with its SME attributes and adds its related types.
        /// </summary>
        protected virtual string OnGetSchema(IDictionary<string, string> relatedTypes)
        {
            string xsdType = GetSchemaXSDType(relatedTypes);
            StringBuilder xsd = new StringBuilder();
            xsd.AppendFormat("<{0} name=\"{1}\" type=\"{2}\"", TypeInfoHelper.FormatXS(SMERuntimeObjectProperty.XmlConstants.Element), Name, xsdType);
            AppendSME(xsd, "label", Label);
            AppendSME(xsd, "averageLength", AverageLength);
            AppendSME(xsd, "isMandatory", IsMandatory);
            AppendSME(xsd, "canSort", CanSort);
            AppendSME(xsd, "canFilter", CanFilter);
            AppendSME(xsd, "canGroup", CanGroup);
            AppendSME(xsd, "groupName", GroupName);
            AppendSME(xsd, "precedence", Precedence);
            AppendSME(xsd, "isUniqueKey", IsUniqueKey);
            AppendSME(xsd, "isGlobalId", IsGlobalId);
            AppendSME(xsd, "isLocalized", IsLocalized);
            AppendSME(xsd, "isIdentifier", IsIdentifier);
            AppendSME(xsd, "isDescriptor", IsDescriptor);
            AppendSME(xsd, "isReadOnly", IsReadOnly);
            AppendSME(xsd, "copiedFrom", CopiedFrom);
            AppendSME(xsd, "unsupported", Unsupported);
            AppendSME(xsd, "formatMask", FormatMask);
            if (Nillable)
            {
                xsd.Append(" nillable=\"true\"");
            }
            if (!IsMandatory)
            {
                xsd.Append(" minOccurs=\"0\"");
            }
            xsd.Append("/>");

            OnGetRelatedSchemaTypes(xsdType, relatedTypes);
            return xsd.ToString();
        }

        /// <summary>
        /// Appends sme:name="value" unless the value is null, empty, false or zero.
        /// </summary>
        internal static void AppendSME(StringBuilder xsd, string name, object value)
        {
            if (value == null || value.Equals(string.Empty) || value.Equals(false) || value.Equals(0))
            {
                return;
            }
            string text = value is bool ? XmlConvert.ToString((bool)value) : Convert.ToString(value, CultureInfo.InvariantCulture);
            xsd.AppendFormat(" {0}=\"{1}\"", SMERuntimeObjectProperty.FormatSME(name), SecurityElement.Escape(text));
        }

        /// <summary>
        /// Adds the own simple type of the property, a restriction of DataType with its facets, to
        /// relatedTypes when the property has facets.
        /// </summary>
        protected virtual void OnGetRelatedSchemaTypes(string xsdType, IDictionary<string, string> relatedTypes)
        {
            if (!HasFacets)
            {
                return;
            }

            StringBuilder xsd = new StringBuilder();
            xsd.AppendFormat("<{0} name=\"{1}\">", TypeInfoHelper.FormatXS(SMERuntimeObjectProperty.XmlConstants.SimpleType), xsdType);
            xsd.AppendFormat("<{0} base=\"{1}\">", TypeInfoHelper.FormatXS(SMERuntimeObjectProperty.XmlConstants.Restriction), TypeInfoHelper.FormatXS(DataType));
            OnGetSchemaFacets(xsd);
            xsd.AppendFormat("</{0}>", TypeInfoHelper.FormatXS(SMERuntimeObjectProperty.XmlConstants.Restriction));
            xsd.AppendFormat("</{0}>", TypeInfoHelper.FormatXS(SMERuntimeObjectProperty.XmlConstants.SimpleType));
            relatedTypes[xsdType] = xsd.ToString();
        }

        /// <summary>
        /// Appends the XSD facets of the property; the base appends the pattern facet when Pattern is set.
        /// </summary>
        protected virtual void OnGetSchemaFacets(StringBuilder builder)
        {
            if (!string.IsNullOrEmpty(Pattern))
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.Pattern, SecurityElement.Escape(Pattern));
            }
        }

        internal static void AppendFacet(StringBuilder builder, string facet, object value)
        {
            builder.AppendFormat(CultureInfo.InvariantCulture, "<{0} value=\"{1}\"/>", TypeInfoHelper.FormatXS(facet), value);
        }

        /// <summary>
        /// Appends the minInclusive and maxInclusive facets of the range ends that differ from the type's own.
        /// </summary>
        internal static void AppendRangeFacets<T>(StringBuilder builder, T minimum, T maximum, T lowest, T highest, Func<T, string> toFacetValue)
        {
            if (!minimum.Equals(lowest))
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.MinInclusive, toFacetValue(minimum));
            }
            if (!maximum.Equals(highest))
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.MaxInclusive, toFacetValue(maximum));
            }
        }

        /// <summary>
        /// Loads a minInclusive or maxInclusive facet into the range end it sets.
        /// </summary>
        internal static void LoadRangeFacet<T>(XmlSchemaFacet facet, ref T minimum, ref T maximum, Func<string, T> fromFacetValue)
        {
            if (facet is XmlSchemaMinInclusiveFacet)
            {
                minimum = fromFacetValue(facet.Value);
            }
            else if (facet is XmlSchemaMaxInclusiveFacet)
            {
                maximum = fromFacetValue(facet.Value);
            }
        }

        /// <summary>
        /// Fails a value outside the inclusive range on the facet it breaks.
        /// </summary>
        protected void ValidateRange<T>(T value, T minimum, T maximum) where T : IComparable<T>
        {
            if (value.CompareTo(minimum) < 0)
            {
                ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.MinInclusive);
            }
            if (value.CompareTo(maximum) > 0)
            {
                ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.MaxInclusive);
            }
        }

        /// <summary>
        /// Loads an XSD facet; the base loads the pattern facet into Pattern.
        /// </summary>
        protected virtual void OnLoadFacet(XmlSchemaFacet facet)
        {
            if (facet is XmlSchemaPatternFacet)
            {
                Pattern = facet.Value;
            }
        }

        /// <summary>
        /// Reads the SME attributes that set the shared settings; other attributes are ignored.
        /// </summary>
        protected virtual void OnLoadUnhandledAttribute(XmlAttribute attribute)
        {
            if (attribute.NamespaceURI != SMENamespace)
            {
                return;
            }

            string value = attribute.Value;
            switch (attribute.LocalName)
            {
                case "label": Label = value; break;
                case "averageLength": AverageLength = XmlConvert.ToInt32(value); break;
                case "isMandatory": IsMandatory = XmlConvert.ToBoolean(value); break;
                case "canSort": CanSort = XmlConvert.ToBoolean(value); break;
                case "canFilter": CanFilter = XmlConvert.ToBoolean(value); break;
                case "canGroup": CanGroup = XmlConvert.ToBoolean(value); break;
                case "groupName": GroupName = value; break;
                case "precedence": Precedence = XmlConvert.ToInt32(value); break;
                case "isUniqueKey": IsUniqueKey = XmlConvert.ToBoolean(value); break;
                case "isGlobalId": IsGlobalId = XmlConvert.ToBoolean(value); break;
                case "isLocalized": IsLocalized = XmlConvert.ToBoolean(value); break;
                case "isIdentifier": IsIdentifier = XmlConvert.ToBoolean(value); break;
                case "isDescriptor": IsDescriptor = XmlConvert.ToBoolean(value); break;
                case "isReadOnly": IsReadOnly = XmlConvert.ToBoolean(value); break;
                case "copiedFrom": CopiedFrom = value; break;
                case "unsupported": Unsupported = XmlConvert.ToBoolean(value); break;
                case "formatMask": FormatMask = value; break;
            }
        }

        /// <summary>
        /// Loads settings from the CLR property that the metadata describes; the base does nothing.
        /// </summary>
        protected virtual void OnLoadProperty(PropertyInfo property)
        {
        }

        #endregion
    }
}
