namespace Sage.Common.Metadata {
    using System;
    using System.Collections.Generic;
    using Sage.Common.Syndication.Properties;
    using Sage.Common.Metadata.Model;

    /// <summary>
    /// Attribute used to hold various attributes necessary to describe properties that will be used on OData syndicated software model entities, used for properties of the type YesNoType
    /// </summary>
    public class SMEYNPropertyAttribute : SMEBoolPropertyAttribute, ISMEYNProperty {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public SMEYNPropertyAttribute() {
        }

        /// <summary>
        /// Variant of the default constructor.
        /// </summary>
        public SMEYNPropertyAttribute(string label) : base(label) {
        }

        /// <summary>
        /// Overidden format implementation for the type that returns the resource strings for No or Yes values
        /// </summary>
        protected override string OnFormat(object value, IFormatProvider formatProvider) {
            if (value == null) {
                return string.Empty;
            }
            if (value is bool) {
                return (bool) value == false ? Resources.No : Resources.Yes;
            }
            if (value is IFormattable) {
                return ((IFormattable) value).ToString(null, formatProvider);
            }
            return value.ToString();
        }

        /// <summary>
        /// The default average expected length for a property if one wasn't explicitly specified
        /// </summary>
        protected override int GetDefaultAverageLength() {
            return Math.Max(Resources.Yes.Length, Resources.No.Length);
        }

        /// <summary>
        /// The XSD type that maps back to this property
        /// </summary>
        /// <returns>The XSD type specific to this property</returns>
        protected override string GetSchemaXSDType(IDictionary<string, string> relatedTypes) { // YesNoType
            return Resources.YesNoType + "--type";
        }

        /// <summary>
        /// Boolean, whether or not metadata annotations exist for this kind of property
        /// </summary>
        protected override bool HasFacets {
            get { return true; }
        }
    }
}
