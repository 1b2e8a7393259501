/*
 * Schema attribute for properties whose type is an enum. When the property is loaded it stores the
 * PropertyInfo, and every later schema and validation method depends on it. The XSD type name is
 * the enum type's name combined with the "--enum" suffix. The related simple type lists each enum
 * member as an enumeration facet, and a Flags enum is wrapped in an XSD list so one value can hold
 * several member names. Validation defers to the base class, passing the property's declared type.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Indicates that a non-complex property is an Enum that has a fixed set of values.
    /// </summary>
    /// <remarks>
    /// An enum modeled property is treated as a non-complex property. The metadata
    /// describes the values that the enum can take, and these values along with their
    /// properties are exposed in the service's metadata.
    /// </remarks>
    public class SMEEnumPropertyAttribute : SMEPropertyAttribute, ISMEEnumProperty
    {
        #region Constants

        /// <summary>
        /// The default value for the <see cref="SMEPropertyAttribute.AverageLength"/> property.
        /// </summary>
        public const int DefaultAverageLength = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SMEEnumPropertyAttribute class.
        /// </summary>
        public SMEEnumPropertyAttribute()
            : this( String.Empty )
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEEnumPropertyAttribute class.
        /// </summary>
        /// <param name="label">The value for the <see cref="SMEPropertyAttribute.Label"/> property.</param>
        public SMEEnumPropertyAttribute( string label )
            : base( label )
        {
        }

        #endregion

        #region Overrides
        #region Format

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="formatProvider">The format provider to use when formatting the value represented by this object.</param>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        protected override string OnFormat( object value, IFormatProvider formatProvider )
        {
            return null;
        }

        #endregion

        #region GetDefaultAverageLength

        /// <summary>
        /// Gets the default average length property value.
        /// </summary>
        /// <returns>The default average length property value.</returns>
        protected override int GetDefaultAverageLength()
        {
            return SMEEnumPropertyAttribute.DefaultAverageLength;
        }
        #endregion
        #region HasFacets

        /// <summary>
        /// Gets a value indicating whether this <see cref="SMEEnumPropertyAttribute"/> has facets.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the type has facets; otherwise, <see langword="false"/>.
        /// </value>
        protected override bool HasFacets
        {
            get
            {
                // Always true here, so OnGetRelatedSchemaTypes always emits a simple-type
                // declaration for enum properties.
                return true;
            }
        }
        #endregion
        #region Suffix

        /// <summary>
        /// Gets a suffix that is used when naming generated schema types for this type.
        /// </summary>
        /// <value>The suffix that is used when naming generated schema types for this type.</value>
        protected override string Suffix
        {
            get
            {
                // GetSchemaXSDType passes this to FormatSingleType together with the enum type
                // name.
                return "--enum";
            }
        }
        #endregion

        #region OnLoadProperty

        /// <summary>
        /// Loads the relevant settings from the specified property.
        /// </summary>
        /// <param name="property">The property to load the settings from.</param>
        protected override void OnLoadProperty( PropertyInfo property )
        {
            base.OnLoadProperty( property );
            // The stored property is dereferenced by GetSchemaXSDType, OnGetRelatedSchemaTypes,
            // OnGetSchemaFacets and OnValidate. Loading must therefore happen before any of them
            // is called.
            _oProperty = property;
        }

        #endregion

        #region GetSchemaXSDType
        /// <summary>
        /// Gets the XSD name of this property.
        /// </summary>
        /// <param name="relatedTypes">
		/// <para>XSD types that are related to the returned datatype. These types 
        /// must be declared along with the datatype anywhere that it is used. 
        /// These must be added to this dictionary, where the key is the name of
        /// the type and the value is the actual XSD declaration.</para>
        /// </param>
        /// <returns>The XSD name of this property.</returns>
        protected override string GetSchemaXSDType( System.Collections.Generic.IDictionary<string, string> relatedTypes )
        {
            // The name comes from the enum type, not from the property name. Two properties of the
            // same enum therefore share one XSD type name.
            string name = EnumType.Name;
            return SMERuntimeObjectProperty.FormatSingleType( name, this.Suffix );
        }
        #endregion
        #region OnGetRelatedSchemaTypes

        /// <summary>
        /// Retrieves all XSD simple types for this type
        /// </summary>
        /// <param name="xsdType">The XSD type to be used for this simple type.</param>
        /// <param name="relatedTypes">The dictionary that related schema types should be added to.</param>
        protected override void OnGetRelatedSchemaTypes( string xsdType, System.Collections.Generic.IDictionary<string, string> relatedTypes )
        {
            // HasFacets is true in this class, so this early return applies only to a subclass
            // that overrides it.
            if( HasFacets == false )
                return;


            StringBuilder sb = new StringBuilder();

            // The declaration is built as nested elements: simpleType named xsdType, an optional
            // list with an inner simpleType, a restriction, then the enumeration facets. Closing
            // tags are appended in reverse order below.
            sb.AppendFormat( CultureInfo.InvariantCulture, "<{0} {1}=\"{2}\">", TypeInfoHelper.FormatXS( "simpleType" ), "name", xsdType );

            Type propType = EnumType;
            // FlagsAttribute is checked on the underlying enum type. Its presence adds the list
            // wrapper so space-separated combinations of member names validate.
            bool flags = Attribute.IsDefined( propType, typeof( FlagsAttribute ) );
            if( flags )
            {
                sb.AppendFormat( CultureInfo.InvariantCulture, "<{0}>", TypeInfoHelper.FormatXS( "list" ) );
                sb.AppendFormat( CultureInfo.InvariantCulture, "<{0}>", TypeInfoHelper.FormatXS( "simpleType" ) );
            }

            // The restriction base comes from GetXSDataType applied to this attribute's own class,
            // not to the enum type.
            sb.AppendFormat( CultureInfo.InvariantCulture, "<{0} {1}=\"{2}\">", TypeInfoHelper.FormatXS( "restriction" ), "base",
                TypeInfoHelper.GetXSDataType( this.GetType() ) );

            // Facets are written inside the restriction element. The base facets come first, then
            // one enumeration per enum member.
            OnGetSchemaFacets( sb );

            sb.AppendFormat( CultureInfo.InvariantCulture, "</{0}>", TypeInfoHelper.FormatXS( "restriction" ) );

            if( flags )
            {
                sb.AppendFormat( CultureInfo.InvariantCulture, "</{0}>", TypeInfoHelper.FormatXS( "simpleType" ) );
                sb.AppendFormat( CultureInfo.InvariantCulture, "</{0}>", TypeInfoHelper.FormatXS( "list" ) );
            }

            sb.AppendFormat( CultureInfo.InvariantCulture, "</{0}>", TypeInfoHelper.FormatXS( "simpleType" ) );

            // Assigning through the indexer replaces any earlier declaration with the same name,
            // so repeated calls for the same enum do not add duplicates.
            relatedTypes[ xsdType ] = sb.ToString();
        }

        #endregion
        #region OnGetSchemaFacets

        /// <summary>
        /// Gets the values that are shared among all string schemas
        /// </summary>
        /// <param name="builder">The builder to use for the schema outputs</param>
        protected override void OnGetSchemaFacets( StringBuilder builder )
        {
            base.OnGetSchemaFacets( builder );

            Type type = EnumType;

            // The public static fields of an enum type are its members, so one facet is written
            // per member.
            FieldInfo[] fields = type.GetFields(
            	BindingFlags.Public | 
            		BindingFlags.Static );
            foreach( FieldInfo field in fields )
            {
                string enumName;

                // An XmlEnumAttribute name takes precedence so schema values match the names
                // XmlSerializer writes. Otherwise the member's ToString name is used. For example,
                // a member Active marked [XmlEnum("A")] produces value="A".
                XmlEnumAttribute enumXmlName = (XmlEnumAttribute)Attribute.GetCustomAttribute( field, typeof( XmlEnumAttribute ) );
                if( enumXmlName != null )
                    enumName = enumXmlName.Name;
                else
                    enumName = field.GetValue( null ).ToString();

                builder.AppendFormat( CultureInfo.InvariantCulture, "<{0} {1}=\"{2}\" />", TypeInfoHelper.FormatXS( "enumeration" ), "value",
                    enumName );
            }
        }

        #endregion
        #region OnValidate
        /// <summary>
        /// Called when [validate].
        /// </summary>
        /// <param name="value">The value.</param>
        protected override void OnValidate( object value )
        {
            // The two-argument base overload receives the declared property type, which may differ
            // from the type returned by TypeInfoHelper.GetUnderlyingType.
            base.OnValidate( value, _oProperty.PropertyType );
        }
        #endregion

        #endregion

        #region EnumType

        /// <summary>
        /// The enum type of the property, or of its items when the property is an array or list.
        /// </summary>
        private Type EnumType
        {
            get
            {
                Type type = _oProperty.PropertyType;
                return TypeInfoHelper.GetUnderlyingType( TypeInfoHelper.IsCollectionType( type ) ? TypeInfoHelper.GetItemType( type ) : type );
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The enum property
        /// </summary>
        private PropertyInfo _oProperty;

        #endregion
    }
}
