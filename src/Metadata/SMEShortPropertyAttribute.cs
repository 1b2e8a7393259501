/*
 * Default metadata of short properties: the XSD type short and an inclusive range, which validation
 * checks and which is written to and read from the XSD minInclusive and maxInclusive facets.
 */
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes a short property.
    /// </summary>
    public class SMEShortPropertyAttribute : SMEPropertyAttribute, ISMEShortProperty
    {
        /// <summary>
        /// The default average length of the property.
        /// </summary>
        public const int DefaultAverageLength = 5;

        private int _iLength;
        private short _iMinimum = short.MinValue;
        private short _iMaximum = short.MaxValue;

        /// <summary>
        /// Creates a short property attribute.
        /// </summary>
        public SMEShortPropertyAttribute()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a short property attribute with a label.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        public SMEShortPropertyAttribute(string label)
            : base(label)
        {
            DataType = "short";
        }

        /// <summary>
        /// The length of the property; zero when not set.
        /// </summary>
        public int Length
        {
            get { return _iLength; }
            set { _iLength = value; }
        }

        /// <summary>
        /// The lowest value allowed, written as the minInclusive facet.
        /// </summary>
        public short Minimum
        {
            get { return _iMinimum; }
            set { _iMinimum = value; }
        }

        /// <summary>
        /// The highest value allowed, written as the maxInclusive facet.
        /// </summary>
        public short Maximum
        {
            get { return _iMaximum; }
            set { _iMaximum = value; }
        }

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override bool HasFacets
        {
            get { return base.HasFacets || Minimum != short.MinValue || Maximum != short.MaxValue; }
        }

        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            AppendRangeFacets(builder, Minimum, Maximum, short.MinValue, short.MaxValue, XmlConvert.ToString);
        }

        protected override void OnLoadFacet(XmlSchemaFacet facet)
        {
            base.OnLoadFacet(facet);
            LoadRangeFacet(facet, ref _iMinimum, ref _iMaximum, XmlConvert.ToInt16);
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(short));
            if (value != null)
            {
                ValidateRange((short)value, Minimum, Maximum);
            }
        }
    }
}
