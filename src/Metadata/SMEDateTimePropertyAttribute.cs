/*
 * Default metadata of DateTime properties: the XSD type dateTime and an inclusive range, which validation
 * checks and which is written to and read from the XSD minInclusive and maxInclusive facets.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes a DateTime property.
    /// </summary>
    public class SMEDateTimePropertyAttribute : SMEPropertyAttribute, ISMEDateTimeProperty
    {
        /// <summary>
        /// The default average length of the property.
        /// </summary>
        public const int DefaultAverageLength = 20;

        private DateTime _dtMinimum = DateTime.MinValue;
        private DateTime _dtMaximum = DateTime.MaxValue;

        /// <summary>
        /// Creates a DateTime property attribute.
        /// </summary>
        public SMEDateTimePropertyAttribute()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a DateTime property attribute with a label.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        public SMEDateTimePropertyAttribute(string label)
            : base(label)
        {
            DataType = "dateTime";
        }

        /// <summary>
        /// The lowest value allowed, written as the minInclusive facet.
        /// </summary>
        public DateTime Minimum
        {
            get { return _dtMinimum; }
            set { _dtMinimum = value; }
        }

        /// <summary>
        /// The highest value allowed, written as the maxInclusive facet.
        /// </summary>
        public DateTime Maximum
        {
            get { return _dtMaximum; }
            set { _dtMaximum = value; }
        }

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override bool HasFacets
        {
            get { return base.HasFacets || Minimum != DateTime.MinValue || Maximum != DateTime.MaxValue; }
        }

        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            AppendRangeFacets(builder, Minimum, Maximum, DateTime.MinValue, DateTime.MaxValue, ToFacetValue);
        }

        /// <summary>
        /// The value as the XSD type writes it: a date alone when the data type is date.
        /// </summary>
        private string ToFacetValue(DateTime value)
        {
            return DataType == "date" ? XmlConvert.ToString(value, "yyyy-MM-dd") : XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind);
        }

        protected override void OnLoadFacet(XmlSchemaFacet facet)
        {
            base.OnLoadFacet(facet);
            LoadRangeFacet(facet, ref _dtMinimum, ref _dtMaximum, value => XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind));
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(DateTime));
            if (value != null)
            {
                ValidateRange((DateTime)value, Minimum, Maximum);
            }
        }
    }
}
