/*
 * Describes a text property with optional minimum and maximum lengths (0 means no limit), loaded
 * from length facets or SME attributes and written back as xs:minLength and xs:maxLength.
 * Validation measures the value's text, so the attribute also serves non-string properties.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes a text property with an optional minimum and maximum length.
    /// </summary>
    public class SMEStringPropertyAttribute : SMEPropertyAttribute, ISMEStringProperty
    {
        /// <summary>
        /// The default average length of the property.
        /// </summary>
        public const int DefaultAverageLength = 32;

        private int _iMinimumLength;
        private int _iMaximumLength;

        /// <summary>
        /// Initializes a new instance of the SMEStringPropertyAttribute class with no length limit.
        /// </summary>
        public SMEStringPropertyAttribute()
            : this(0, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEStringPropertyAttribute class with a label and no length limit.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        public SMEStringPropertyAttribute(string label)
            : this(0, label)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEStringPropertyAttribute class with a maximum length.
        /// </summary>
        /// <param name="maxLength">The maximum length; 0 for no limit.</param>
        public SMEStringPropertyAttribute(int maxLength)
            : this(maxLength, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEStringPropertyAttribute class with a maximum length and a label.
        /// </summary>
        /// <param name="maxLength">The maximum length; 0 for no limit.</param>
        /// <param name="label">The label of the property.</param>
        public SMEStringPropertyAttribute(int maxLength, string label)
            : base(label)
        {
            _iMaximumLength = maxLength;
            DataType = "string";
        }

        /// <summary>
        /// Gets or sets the minimum length of the text of a value, written as the minLength facet.
        /// </summary>
        public int MinimumLength
        {
            get { return _iMinimumLength; }
            set { _iMinimumLength = value; }
        }

        /// <summary>
        /// Gets or sets the maximum length of the text of a value, 0 for no limit; written as the maxLength facet.
        /// </summary>
        public int MaximumLength
        {
            get { return _iMaximumLength; }
            set { _iMaximumLength = value; }
        }

        /// <summary>
        /// Returns DefaultAverageLength.
        /// </summary>
        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        /// <summary>
        /// Gets a value indicating whether the property has a pattern, a minimum length or a maximum length.
        /// </summary>
        protected override bool HasFacets
        {
            get { return base.HasFacets || MaximumLength > 0 || MinimumLength > 0; }
        }

        /// <summary>
        /// Appends the pattern facet and the minLength and maxLength facets of the lengths that are set.
        /// </summary>
        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            if (MinimumLength > 0)
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.MinLength, MinimumLength);
            }
            if (MaximumLength > 0)
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.MaxLength, MaximumLength);
            }
        }

        /// <summary>
        /// Loads a pattern, minLength or maxLength facet; a length facet sets both lengths.
        /// </summary>
        protected override void OnLoadFacet(XmlSchemaFacet facet)
        {
            base.OnLoadFacet(facet);
            if (facet is XmlSchemaMaxLengthFacet)
            {
                MaximumLength = XmlConvert.ToInt32(facet.Value);
            }
            else if (facet is XmlSchemaMinLengthFacet)
            {
                MinimumLength = XmlConvert.ToInt32(facet.Value);
            }
            else if (facet is XmlSchemaLengthFacet)
            {
                MinimumLength = MaximumLength = XmlConvert.ToInt32(facet.Value);
            }
        }

        /// <summary>
        /// Reads the shared SME attributes and the SME minLength and maxLength attributes.
        /// </summary>
        protected override void OnLoadUnhandledAttribute(XmlAttribute attribute)
        {
            base.OnLoadUnhandledAttribute(attribute);
            if (attribute.NamespaceURI == SMENamespace)
            {
                switch (attribute.LocalName)
                {
                    case "maxLength": MaximumLength = XmlConvert.ToInt32(attribute.Value); break;
                    case "minLength": MinimumLength = XmlConvert.ToInt32(attribute.Value); break;
                }
            }
        }

        /// <summary>
        /// Validates a value with the base checks, then checks the length of its invariant-culture text.
        /// </summary>
        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
            if (value != null)
            {
                int length = Convert.ToString(value, CultureInfo.InvariantCulture).Length;
                if (MaximumLength > 0 && length > MaximumLength)
                {
                    ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.MaxLength);
                }
                if (length < MinimumLength)
                {
                    ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.MinLength);
                }
            }
        }
    }
}
