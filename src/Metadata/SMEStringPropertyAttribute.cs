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
    public class SMEStringPropertyAttribute : SMEPropertyAttribute, ISMEStringProperty
    {
        public const int DefaultAverageLength = 32;

        private int _iMinimumLength;
        private int _iMaximumLength;

        public SMEStringPropertyAttribute()
            : this(0, null)
        {
        }

        public SMEStringPropertyAttribute(string label)
            : this(0, label)
        {
        }

        public SMEStringPropertyAttribute(int maxLength)
            : this(maxLength, null)
        {
        }

        public SMEStringPropertyAttribute(int maxLength, string label)
            : base(label)
        {
            _iMaximumLength = maxLength;
            DataType = "string";
        }

        public int MinimumLength
        {
            get { return _iMinimumLength; }
            set { _iMinimumLength = value; }
        }

        public int MaximumLength
        {
            get { return _iMaximumLength; }
            set { _iMaximumLength = value; }
        }

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override bool HasFacets
        {
            get { return base.HasFacets || MaximumLength > 0 || MinimumLength > 0; }
        }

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
