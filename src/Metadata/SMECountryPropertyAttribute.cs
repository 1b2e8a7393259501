/*
 * Describes a country-valued string property for schema generation, with defaults of 64 maximum
 * and 32 average characters whenever a constructor is not given a length. The label-only and
 * parameterless constructors chain through this class to pass DefaultMaxLength, and the overrides
 * feed the base string attribute its sizing, its XSD type name and its facet switch. The schema
 * type is a dedicated country type instead of a plain string, and facets are always requested, so
 * string restrictions are still written for that type.
 */
namespace Sage.Common.Metadata
{
    using System;
    using System.Collections.Generic;

    using Sage.Common.Metadata.Model;
    using Sage.Common.Syndication.Properties;

    /// <summary>
    /// Attribute to indicate that a property is of a type 'Country'.
    /// </summary>
    public class SMECountryPropertyAttribute : SMEStringPropertyAttribute, ISMECountryProperty
    {
        /// <summary>
        /// Default max length.
        /// </summary>
        public const int DefaultMaxLength = 64;

        /// <summary>
        /// Default average length.
        /// </summary>
        public const int DefaultAverageLength = 32;

        /// <summary>
        /// Instantiates a new instance of the <see cref="SMECountryPropertyAttribute"/> class.
        /// </summary>
        /// <param name="maxLength">The maximum number of characters in the value.</param>
        /// <param name="label">The label for the property.</param>
        public SMECountryPropertyAttribute(int maxLength, string label)
            : base(maxLength, label)
        {
        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="SMECountryPropertyAttribute"/> class.
        /// </summary>
        /// <param name="maxLength">The maximum number of characters in the value.</param>
        public SMECountryPropertyAttribute(int maxLength)
            : base(maxLength)
        {
        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="SMECountryPropertyAttribute"/> class.
        /// </summary>
        /// <param name="label">The label for the property.</param>
        public SMECountryPropertyAttribute(string label)
            : this(DefaultMaxLength, label)
        {
        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="SMECountryPropertyAttribute"/> class.
        /// </summary>
        public SMECountryPropertyAttribute()
            : this(DefaultMaxLength) 
        {
        }

        /// <summary>
        /// Returns a default size.
        /// </summary>
        /// <returns>Integer with recommended default length.</returns>
        protected override int GetDefaultAverageLength()
        {
            // Used in place of the string base's own default, so country values are sized at 32
            // characters on average whatever maximum length was given.
            return DefaultAverageLength;
        }

        /// <summary>
        /// Used to retrieve the name of the type in the XSD schema used in outputs for this property attribute.
        /// Should be appended as a child node to the element name.
        /// </summary>
        /// <param name="relatedTypes">Related types dictionary.</param>
        /// <returns>Schema type name.</returns>
        protected override string GetSchemaXSDType(IDictionary<string, string> relatedTypes)
        {
            // The resource value plus the "--type" suffix forms the type name, so every country
            // property, whatever its length, refers to the same named schema type.
            return Resources.CountryType + "--type";
        }

        /// <summary>
        /// Determines if the string facet for this property has facets to be appended.
        /// </summary>
        /// <value>True if the string facets exist, False otherwise.</value>
        protected override bool HasFacets
        {
            // Always true, so the base string attribute writes facets for country properties even
            // when none were set explicitly.
            get { return true; }
        }
    }
}
