/*
 * Default metadata of int properties: the XSD type int and an inclusive range, which validation
 * checks and which is written to and read from the XSD minInclusive and maxInclusive facets.
 */
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes an int property.
    /// </summary>
    public class SMEIntegerPropertyAttribute : SMEPropertyAttribute, ISMEIntegerProperty
    {
        /// <summary>
        /// The default average length of the property.
        /// </summary>
        public const int DefaultAverageLength = 10;

        private int _iLength;
        private int _iMinimum = int.MinValue;
        private int _iMaximum = int.MaxValue;

        /// <summary>
        /// Creates an int property attribute.
        /// </summary>
        public SMEIntegerPropertyAttribute()
            : this(null)
        {
        }

        /// <summary>
        /// Creates an int property attribute with a label.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        public SMEIntegerPropertyAttribute(string label)
            : base(label)
        {
            DataType = "int";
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
        public int Minimum
        {
            get { return _iMinimum; }
            set { _iMinimum = value; }
        }

        /// <summary>
        /// The highest value allowed, written as the maxInclusive facet.
        /// </summary>
        public int Maximum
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
            get { return base.HasFacets || Minimum != int.MinValue || Maximum != int.MaxValue; }
        }

        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            AppendRangeFacets(builder, Minimum, Maximum, int.MinValue, int.MaxValue, XmlConvert.ToString);
        }

        protected override void OnLoadFacet(XmlSchemaFacet facet)
        {
            base.OnLoadFacet(facet);
            LoadRangeFacet(facet, ref _iMinimum, ref _iMaximum, XmlConvert.ToInt32);
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(int));
            if (value != null)
            {
                ValidateRange((int)value, Minimum, Maximum);
            }
        }
    }
}
